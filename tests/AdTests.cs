/*
 * Checks the ad manager and the video network priority: one AdColonyManager survives a scene load,
 * each ad result reaches the reward callback after the pre-show callback, and VideoPriority reads
 * its service from a JSON address and tries again later if that load fails. Each test sets the
 * shared static ad flags (AdColony.Ready, Advertisement.Ready and Result,
 * VideoPriority.run_unity_first) and steps the engine; log gathers the callbacks in the order they
 * ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdTests : TestBase
{
	readonly List<string> log = new List<string>();

	/// <summary>
	/// xUnit makes a new instance for each test, so the static priority flag is set back to Unity
	/// first before every test.
	/// </summary>
	public AdTests() { VideoPriority.run_unity_first = true; }

	[Fact]
	public void RewardedAdKeepsOneManagerAndRunsThePreCallbackFirst()
	{
		var kept = new GameObject().AddComponent<AdColonyManager>();
		AdColonyManager second = null;
		// The game scene adds a second manager; after the load it is expected to compare equal to
		// null, leaving only the first.
		Engine.Scenes["game"] = () => second = new GameObject().AddComponent<AdColonyManager>();
		Engine.LoadScene("game");
		Assert.True(kept != null && second == null);
		Assert.False(kept.check_available());
		AdColony.Ready = true;
		Assert.True(kept.check_available());
		Play();
		Assert.Equal(new[] { "pre", "True" }, log);
	}

	[Fact]
	public void AdResultsMapToTheRewardAndTheNetworksFollowThePriority()
	{
		new GameObject().AddComponent<AdColonyManager>();
		Advertisement.Ready = true;
		foreach (ShowResult result in new[] { ShowResult.Finished, ShowResult.Failed, ShowResult.Skipped })
		{
			Advertisement.Result = result;
			Play();
		}
		AdColony.Ready = true;
		Play();
		// From here AdColony is tried before Unity Ads; Advertisement.Result is still Skipped from
		// the loop.
		VideoPriority.run_unity_first = false;
		Play();
		AdColony.OnVideoFinished(false);
		Advertisement.Ready = AdColony.Ready = false;
		Play();
		// Finished, Failed, Skipped; Unity before AdColony, then AdColony first; AdColony not shown; none ready.
		Assert.Equal("pre True pre True pre False pre False pre True False pre True", string.Join(" ", log));
	}

	[Fact]
	public void VideoPriorityLoadsTheServiceFromItsAddress()
	{
		string file = Path.GetTempFileName();
		Write(file, "ADCOLONY");
		Priority(file);
		Run(2f);
		File.Delete(file);
		Assert.False(VideoPriority.run_unity_first);
	}

	[Fact]
	public void VideoPriorityRetriesAfter5SecondsAndOnlyAdColonyGoesFirst()
	{
		string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Priority(file);
		// The file is missing at the first load, so that load fails; the file written at 1 s is
		// not read by 4.5 s but is by 6.5 s.
		Run(1f);
		Write(file, "ADCOLONY");
		Run(3.5f);
		Assert.True(VideoPriority.run_unity_first);
		Run(2f);
		Assert.False(VideoPriority.run_unity_first);
		// The match is case-sensitive: mixed-case AdColony leaves Unity first.
		Write(file, "AdColony");
		Priority(file);
		Run(2f);
		File.Delete(file);
		Assert.True(VideoPriority.run_unity_first);
	}

	void Play()
	{
		// Logs "pre" from the first callback and the reward flag as True or False from the second,
		// then runs one frame.
		AdColonyManager.Instance.PlayV4VCAd(() => log.Add("pre"), rewarded => log.Add(rewarded.ToString()));
		Engine.Frame();
	}

	static void Priority(string file)
	{
		new GameObject().AddComponent<VideoPriority>().json_url = new Uri(file).AbsoluteUri;
	}

	static void Write(string file, string service)
	{
		File.WriteAllText(file, "{\"ad_service\": {\"service\": \"" + service + "\"}}");
	}
}
