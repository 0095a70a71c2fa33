/*
 * Plays the rustle sound when a tagged character enters the trigger, then ignores further entries
 * for Delay seconds.
 */
using UnityEngine;

public class Rustling : MonoBehaviour
{
    public AudioSource source;
    float timer;
    public float Delay = 3;

    void Update()
    {
        if (timer > 0)
            timer -= Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        if (timer > 0)
            return;

        string tag = other.gameObject.tag;
        if (tag == "Player" || tag == "Victim" || tag == "Hunter")
        {
            // Restarting the cooldown here limits playback to once per Delay seconds.
            timer = Delay;
            source.Play();
        }
    }
}
