/*
 * Fetches a JSON file at start and sets the static run_unity_first flag that AdColonyManager reads
 * to choose which ad service to try first. A load that fails or takes over ten seconds is retried
 * every five seconds until one succeeds.
 */
using UnityEngine;
using System.Collections;

public class VideoPriority : MonoBehaviour {

	private const float MAX_LOADING_TIME = 10f;
	private const float repeat_time = 5f;
	private const string UNITY = "UNITY";
	private const string ADCOLONY = "ADCOLONY";

	public static bool run_unity_first = true;

	public string json_url = "https://promo.example/crosspromo/ad_service.json";

	void Start () {
		StartCoroutine(LoadContent(json_url));
	}

	IEnumerator LoadContent(string url){
		WWW www = new WWW(url);
		float loading_time = 0f;
		while (!www.isDone)
		{
			loading_time += Time.deltaTime;

			if(loading_time >= MAX_LOADING_TIME)
				break;
			
			yield return null;
		}
		
		if(!www.isDone || !string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Json Load failed with " + www.error);
			www.Dispose();
			StartCoroutine(RepeatLoad(repeat_time));
			yield break;
		}
		
		ParseJson(www.text);
		www.Dispose();
	}

	void ParseJson(string json){
		JSONObject data = new JSONObject(json);

		// Only an exact "ADCOLONY" value puts AdColony first; any other value keeps Unity Ads
		// first.
		run_unity_first = ! (data["ad_service"]["service"].str == ADCOLONY);
	}

	IEnumerator RepeatLoad(float time){
		yield return new WaitForSeconds(time);

		StartCoroutine(LoadContent(json_url));
	}
}
