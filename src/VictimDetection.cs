using UnityEngine;

public class VictimDetection : MonoBehaviour
{
    public Phantom phantom;

    /// <summary>
    /// The prefab keeps the trigger off so the player's own avatar is never detected.
    /// </summary>
    public void Init()
    {
        GetComponent<Collider>().enabled = true;
    }
}
