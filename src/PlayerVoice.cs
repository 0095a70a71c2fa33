/*
 * Plays voice clips through a single AudioSource. Awake loads a breathing clip into that source
 * and starts a coroutine that sets Active after activate_delay seconds. PlayPain picks a clip by
 * strength and plays it only when the source is silent.
 */
using UnityEngine;
using System.Collections;

public class PlayerVoice : MonoBehaviour
{
    #region Ссылки

    #region Звуки
    [Header("    Sounds")]
    public AudioSource VoiceAS;
    public AudioClip[] Pain;
    #endregion

    #endregion

    #region Состояния

    [Header("    States")]
    [HideInInspector]
    public bool Talking = false;
    [HideInInspector]
    public bool Breathing = false;

    #endregion

    public bool Active { get { return _active; } }

    public void PlayPain(float streight, float volume = 1f)
    {
        if (!VoiceAS.isPlaying)
        {
            // streight must be between 0 and 1. With 5 clips, 0.6 gives (int)2.4 = 2 and 1 gives
            // the last clip, 4.
            int i = (int)(streight * (Pain.Length - 1));
            VoiceAS.clip = Pain[i];
            VoiceAS.volume = volume;
            VoiceAS.Play();
        }
    }
    #region Звуки

    int AudioTime;
    bool _active = false;
    public float activate_delay = 2f;

    void Awake()
    {
        var back = SoundManager.Load("backgroundBreath");
        var hard = SoundManager.Load("breath");

        VoiceAS.clip = back;

        activate();
    }

    private void activate()
    {
        StartCoroutine(OnWithDelay(activate_delay));
    }

    private IEnumerator OnWithDelay(float delay)
    {
        // Active stays false until this wait ends.
        yield return new WaitForSeconds(delay);
        _active = true;
        yield break;
    }

    #endregion

    public void FillReferences()
    {
        VoiceAS = transform.FindChild("as_voice").GetComponent<AudioSource>();
    }
}
