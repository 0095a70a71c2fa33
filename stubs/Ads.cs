// Stand-ins for the ad services Unity Ads and AdColony: no ad is shown. Stand-in settings say whether
// a video is ready (by default none, as offline) and how it ends.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool Ready;
		public static ShowResult Result = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode) { }
		public static bool IsReady(string zoneId) { return Ready; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Unity Ads video: " + Result);
			options.resultCallback(Result);
		}
	}
}

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool adWasShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;
	public static bool Ready, Rewarded = true;

	public static void Configure(string version, string appId, params string[] zoneIds) { }
	public static bool IsV4VCAvailable(string zoneId) { return Ready; }

	/// <summary>Reports the reward, then that the video was shown.</summary>
	public static void ShowV4VC(bool popup, string zoneId)
	{
		UnityEngine.Debug.Log("AdColony video, rewarded: " + Rewarded);
		OnV4VCResult(Rewarded, "reward", Rewarded ? 1 : 0);
		OnVideoFinished(true);
	}
}
