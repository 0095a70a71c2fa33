/*
 * Heals the living player by HP whenever the accumulated frame time passes TickTime; the leftover
 * time carries into the next tick.
 */
using UnityEngine;

public class HPRegen : MonoBehaviour
{
    public float HP, TickTime;
    float timer;

    void Start()
    {
        timer = 0f;
    }

    void LateUpdate()
    {
        if(!Player.Instance.Dead)
        {
            timer += Time.deltaTime;
            if(timer > TickTime)
            {
                timer -= TickTime;
                Player.Instance.AddHp(HP);
            }
        }
    }

    public void FillReferences()
    {
    }
}
