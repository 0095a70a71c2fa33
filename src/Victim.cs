using UnityEngine;

public class Victim : Photon.MonoBehaviour
{
    public bool Dead;

    [PunRPC]
    public void Kill()
    {
        Dead = true;
    }
}
