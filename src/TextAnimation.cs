/*
 * Shows block and slides label left by offset units while fading it out over time seconds. It then
 * calls the stored action and restores the label one frame later. Start must run before Stop so
 * that the saved position is valid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TextAnimation : MonoBehaviour
{
    public GameObject block;
	public Image label;
    public float time = 0.7f;
    public float offset = 5;
    public System.Action action;

	Vector3 def_pos;

	void Start()
	{
		def_pos = label.transform.localPosition;
	}

    public void Do(System.Action a)
    {
        action = a;
        // Stopping the previous run means a new Do replaces the old action; the label keeps its
        // current position and alpha.
        StopAllCoroutines();
        block.SetActive(true);
        StartCoroutine(move());
        OnlineManager.Instance.audio_source_button.Play();
    }

	public void Stop()
	{
		StopAllCoroutines();
		label.transform.localPosition = def_pos;
		label.color = Color.white;
		block.SetActive(false);
	}

    IEnumerator move()
    {
        float t = 0;
        while (t < time)
        {
            yield return null;
            t += Time.deltaTime;
			// Each step moves offset·deltaTime/time, so the full run covers about offset units.
			label.transform.localPosition += new Vector3(-offset * Time.deltaTime / time, 0, 0);

			Color c = label.color;
			c.a = 1 - t / time;
			label.color = c;
        }
        action();
        // The one-frame wait lets the action's effects appear before the label is reset.
        yield return null;
		Stop();
    }
}
