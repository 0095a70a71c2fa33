using UnityEngine;

/// <summary>
/// Match state shared by the scene: the hunter record, the local role and the collected dolls.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public Hunter Hunter = new Hunter();
    public bool PlayerIsHunter;
    public int CollectedDoll;

    void Awake()
    {
        Instance = this;
    }
}
