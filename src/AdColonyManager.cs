using System.Collections;
using UnityEngine;
using System;
using UnityEngine.Advertisements;

/// <summary>
/// Scene-persistent singleton that shows rewarded videos from Unity Ads and AdColony and reports
/// whether to reward through the stored callback.
/// </summary>
public class AdColonyManager : MonoBehaviour {

	public static AdColonyManager Instance;

	public bool prePopup;
	public bool postPopup;

	Action<bool> post = null;

	private string unity_add_zone = "video";
    private string app_id = "YOUR_ADCOLONY_APP_ID";
    private string zone_id = "YOUR_ADCOLONY_ZONE_ID";

	private string unity_ads_app_id = "YOUR_UNITY_ADS_GAME_ID";

	public void Awake()
	{
		// if the singleton hasn't been initialized yet
        if (Instance == null)
        {
            Instance = this;
			
			DontDestroyOnLoad(this.gameObject);

            init();
        }
        else
        {
			// A second instance is destroyed so that init and the AdColony configuration run only
			// once.
			Destroy(gameObject);
        }

	}

	public void init(){
		// Listen for when videos finish
		AdColony.OnVideoFinished = OnVideoFinished;

        // Listen for when V4VC is finished
        AdColony.OnV4VCResult = OnV4VCResult;

        // Configure AdColony for this app. You must only call this at app startup.
        // Failure to inform AdColony of your Client API version, app ID, and full zone ID list will result in video ads failing to play.
        // Pass in an empty string in the versionString parameter (ex: AdColony.Configure("","YOUR_APP_ID","YOUR_ZONE_ID");
        // if you tie AdColony into your in-game version number.
        AdColony.Configure(
            "1.0", // Arbitrary app version
            app_id,
            zone_id);

		Advertisement.Initialize(unity_ads_app_id, true);

		Debug.Log("ads init complete");
    }

	public void PlayV4VCAd(Action pre_callback, Action<bool> post_callback){
		// The callback is stored before anything is shown because every result path reports
		// through it.
		post = post_callback;
		
		// Runs synchronously, before any ad is requested.
		pre_callback(); // reward callback

		show_video();
	}

	void show_video(){
		// Stays true, so Unity Ads goes first, until VideoPriority has loaded the remote setting.
		if(VideoPriority.run_unity_first)
			show_unityads_first();
		else
			show_adcolony_first();
	}

	/// <summary>
	/// True when either network has a video ready.
	/// </summary>
	public bool check_available(){
		return Advertisement.IsReady(unity_add_zone) || AdColony.IsV4VCAvailable(zone_id);
	}
	
    #region ADVERTISEMENTS

	void show_unityads_first(){
		Debug.Log("show unity ads first");

		StartCoroutine(ShowAdWhenReady());
	}

	void show_adcolony_first(){
		if(AdColony.IsV4VCAvailable(zone_id))
        {
            AdColony.ShowV4VC(false, zone_id);
        }
        else
		{
            StartCoroutine(ShowAdvertisementWhenReady());

			Debug.Log("V4VC Ad Not Available");
		}
	}

	IEnumerator ShowAdvertisementWhenReady(){
		if(Advertisement.IsReady(unity_add_zone))
		{
			yield return null;

			ShowOptions options = new ShowOptions();
			
			options.resultCallback = UnityAdCallback; 
			
			Debug.Log("starting unity ads after adcolony");
			Advertisement.Show(unity_add_zone, options);
		}
		else
		{
			Debug.Log("Advertisement Not Avaliable");

			UnityAdCallback(ShowResult.Failed);
		}
	}

	/// <summary>
	/// Tries Unity Ads, then AdColony. If neither is ready, it reports Failed, which still grants
	/// the reward.
	/// </summary>
	IEnumerator ShowAdWhenReady(){
		if(Advertisement.IsReady(unity_add_zone))
		{
			yield return null;

			ShowOptions options = new ShowOptions();
			
			options.resultCallback = UnityAdCallback; 
			
			Debug.Log("starting unity ads");
			Advertisement.Show(unity_add_zone, options);
		}
		else if(AdColony.IsV4VCAvailable(zone_id))
        {
            AdColony.ShowV4VC(false, zone_id);
        }
        else
		{
			Debug.Log("Unity ads is not ready, adcolony is not ready");

			UnityAdCallback(ShowResult.Failed);
		}
	}

	/// <summary>
	/// Finished and Failed pass true. Skipped and any other result pass false.
	/// </summary>
	private void UnityAdCallback(ShowResult result)
	{
		switch(result)
		{
		case ShowResult.Finished:
			Debug.Log("Ad Finished. Rewarding player...");
			post(true);
			
			break;
		case ShowResult.Skipped:
			Debug.Log("Ad skipped. Son, I am dissapointed in you");
			post(false);
			break;
		case ShowResult.Failed:
			Debug.Log("I swear this has never happened to me before");

			post(true);
			
			break;
		default:
			Debug.Log("Default");
			
			post(false);
			break;
		}
	}

    // Called when an ad or video has finished playing/showing
    private void OnVideoFinished(bool ad_was_shown)
    {
        Debug.Log("On Video Finished");

		// AdColony videos report here, passing whether an ad was actually shown.
		post(ad_was_shown);
       
    }

    // Called when V4VC results are available
    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
        }
        else
        {
            Debug.LogWarning("V4VC FAILED!");
        }
        
    }

    #endregion
}
