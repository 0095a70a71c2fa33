using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Scene-persistent Photon connection: connects, finds or creates a room and loads the game scene.
/// </summary>
public class OnlineManager : Photon.MonoBehaviour
{
    public static OnlineManager Instance;

    public bool exit_to_menu;
    public AudioSource audio_source_ambient, audio_source_button;

    const string game_version = "1.0";

    Action succeed, failed;

    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ConnectToPhoton(Action succeed, Action failed)
    {
        // The callbacks are stored first because the connection may report at once.
        this.succeed = succeed;
        this.failed = failed;

        Debug.Log("connecting to photon");
        PhotonNetwork.ConnectUsingSettings(game_version);
    }

    public void Disconnect()
    {
        Debug.Log("disconnecting from photon");
        PhotonNetwork.Disconnect();
    }

    public void FindRoom()
    {
        Debug.Log("joining random room");
        PhotonNetwork.JoinRandomRoom();
    }

    public void OnConnectedToMaster()
    {
        Debug.Log("connected to master");
        succeed();
    }

    public void OnFailedToConnectToPhoton()
    {
        Debug.Log("failed to connect to photon");
        failed();
    }

    public void OnPhotonRandomJoinFailed()
    {
        Debug.Log("no random room, creating one");
        PhotonNetwork.CreateRoom(null);
    }

    public void OnJoinedRoom()
    {
        Debug.Log("joined room, loading game");
        SceneManager.LoadScene("game");
    }
}
