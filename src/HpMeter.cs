/*
 * Drives a heartbeat AudioSource from missing health. It gets louder and shifts from Pitch.x
 * toward Pitch.y as health drops.
 */
using UnityEngine;

public class HpMeter : MonoBehaviour
{
    public Vector2 Pitch;

    [Range(0f, 1f)] 
    public float MaxVolume = 1f;

    float step = 1f;

    float max_hp;
    float prev_value = -1f;
    AudioSource as_heart;

    void Start()
    {
        max_hp = Player.Instance.GetMaxHp();
        prev_value = max_hp;
        as_heart = GetComponent<AudioSource>();
        as_heart.volume = 0f;
        as_heart.pitch = Pitch.x;
    }

    void Update()
    {
        if(Player.Instance.Dead) return;

        float dif = Player.Instance.Hp - prev_value;

        if(Mathf.Abs(dif) > step)
        {
            // The tracked value moves one HP per frame toward Hp and stops within 1 of it; e.g.
            // max 100 and Hp 70 end at 71, giving value 0.29.
            prev_value += Mathf.Sign(dif) * step;
            float value = (max_hp - prev_value) / max_hp;

            as_heart.volume = value * MaxVolume;
            as_heart.pitch = value * (Pitch.y - Pitch.x) + Pitch.x;
        }
    }
}
