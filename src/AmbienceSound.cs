/*
 * Repeats forever: Play moves this object 300 to 400 units from the player in a random horizontal
 * direction, waits a random minTime to maxTime seconds, plays a random clip, then calls Play
 * again.
 */
using UnityEngine;
using System.Collections;
using System;

public class AmbienceSound : MonoBehaviour {

	public AudioSource source;
	public AudioClip[] clips;

	public float minTime = 10f;
	public float maxTime = 40f;

	void Start () {
		Play();
	}

	public void Play(){
		float time = UnityEngine.Random.Range(minTime, maxTime);

		change_place();

		// Cancels any pending wait, so an outside call to Play never leaves two loops running.
		StopAllCoroutines();

		StartCoroutine(wait(time, () => {
			play_random ();

			Play(); // start again

			return;
		}));
	}

	void play_random(){
		source.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
		source.Play();
	}

	void change_place(){
		Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));

		v.Normalize();

		v*=UnityEngine.Random.Range(300f, 400f);

		transform.position = Player.Instance.transform.position + v;
	}

	IEnumerator wait(float t, Action next){
		yield return new WaitForSeconds(t);

		next();
	}
}
