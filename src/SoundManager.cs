using UnityEngine;

/// <summary>
/// Loads sound effects from Resources/sfx and plays them on a given source.
/// </summary>
public static class SoundManager
{
    public static float SFXVolume = 1f;

    public static AudioClip Load(string name)
    {
        return Resources.Load<AudioClip>("sfx/" + name);
    }

    public static AudioClip LoadFromGroup(string group)
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>("sfx/" + group);
        if(clips.Length == 0)
            return null;

        return clips[Random.Range(0, clips.Length)];
    }

    public static float GetVolumeNonScreamerSFX()
    {
        return SFXVolume;
    }

    public static void PlaySFX(AudioClip clip, AudioSource source, float volume, bool loop, float pitch)
    {
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.pitch = pitch;
        source.Play();
    }
}
