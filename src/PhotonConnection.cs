/*
 * Runs the menu screen's network and ad flow. Start leaves any previous room, shows a video ad
 * when returning from a game and keeps the ambient track playing. StartGame connects through
 * OnlineManager, and on success another ad runs before PreGameAdsCallback looks for a room.
 * BeforeAdsStart covers the screen with fade and pauses ambient audio, and each callback restores
 * both.
 */
using UnityEngine;

public class PhotonConnection : Photon.MonoBehaviour
{
    public bool ConnectToMaster;

    public GameObject connection_error_screen;
    public UnityEngine.UI.Button start_play, reconnect_button;
    public TextAnimation play, more_games, rate_us, exit;

    public GameObject crosspromo;
    public UnityEngine.UI.Image fade;

    OnlineManager online_manager;

    public void StartGame()
    {
        play.Do(() =>
        {
            fade.gameObject.SetActive(true);
            online_manager.ConnectToPhoton(OnConnectionSucceed, OnConnectionFailed);
        });
    }

    void Start()
    {
        online_manager = OnlineManager.Instance;

        if(PhotonNetwork.connected)
            online_manager.Disconnect(); // disconnect from previous room

        // exit_to_menu marks a return from a game; BeforeAdsStart clears it when an ad starts.
        if(online_manager.exit_to_menu)
            ShowVideoAds(PostGameAdsCallback);
        else
            fade.gameObject.SetActive(false);

        if(!online_manager.audio_source_ambient.isPlaying) // if audio not playing yet
            online_manager.audio_source_ambient.Play();
    }

    void Update()
    {
        // Escape, which Unity also raises for the Android back key, quits through the exit
        // animation.
        if (Input.GetKeyDown(KeyCode.Escape))
            Exit();
    }

    public void OnConnectionSucceed()
    {
        ShowVideoAds(PreGameAdsCallback);
    }

    public void OnConnectionFailed()
    {
        connection_error_screen.SetActive(true);
        // Stops the play button animation and lifts the fade so the error screen can be used.
        play.Stop();

        fade.gameObject.SetActive(false);
    }

    public void Exit()
    {
        exit.Do(() => Application.Quit());
    }

    public void ShowVideoAds(System.Action<bool> action)
    {
        AdColonyManager.Instance.PlayV4VCAd(BeforeAdsStart, action);
    }

    void BeforeAdsStart()
    {
        fade.gameObject.SetActive(true);

        if(online_manager.exit_to_menu)
            online_manager.exit_to_menu = false;

        online_manager.audio_source_ambient.Pause();
    }

    // Callback after exiting game
    void PostGameAdsCallback(bool flag)
    {
        fade.gameObject.SetActive(false);
        online_manager.audio_source_ambient.Play();

        play.Stop();
    }

    // Callback before starting new game
    void PreGameAdsCallback(bool flag)
    {
        // true goes on to find a room; false drops the connection and lifts the fade, leaving the
        // player on the menu.
        if(flag)
        {
            online_manager.FindRoom();
        }
        else
        {
            online_manager.Disconnect();
            fade.gameObject.SetActive(false);
        }

        online_manager.audio_source_ambient.Play();

        play.Stop();
    }

    public void MoreGames()
    {
        more_games.Do(() =>
        {
            crosspromo.SetActive(true);
        });
    }

    public void BuyAdfree()
    {
    }

    public void RateUs()
    {
        string url = string.Empty;
        url = "market://details?id=com.belralio.slender4";
        if(url != string.Empty)
            Application.OpenURL(url);
    }
}
