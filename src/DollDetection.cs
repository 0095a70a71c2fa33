using UnityEngine;

public class DollDetection : Photon.MonoBehaviour
{
    public void Action()
    {
        photonView.RPC("Remove", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void Remove()
    {
        Destroy(gameObject);
    }
}
