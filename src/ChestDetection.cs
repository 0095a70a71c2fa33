using UnityEngine;

/// <summary>
/// Networked chest: plays the opening sound for everyone and shows the doll once opened.
/// </summary>
public class ChestDetection : Photon.MonoBehaviour
{
    public AudioSource open_sound;
    public GameObject doll;

    public void StartOpenPUN()
    {
        photonView.RPC("StartOpen", PhotonTargets.All);
    }

    public void StopOpenPUN()
    {
        photonView.RPC("StopOpen", PhotonTargets.All);
    }

    public void Action()
    {
        photonView.RPC("Open", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void StartOpen()
    {
        open_sound.Play();
    }

    [PunRPC]
    public void StopOpen()
    {
        open_sound.Stop();
    }

    [PunRPC]
    public void Open()
    {
        open_sound.Stop();
        doll.SetActive(true);
    }
}
