using UnityEngine;

public class CanvasElements : MonoBehaviour
{
    public static CanvasElements Instance;

    public UseBar UseBar;

    void Awake()
    {
        Instance = this;
    }
}
