using UnityEngine;

public class VictimAnimation : MonoBehaviour
{
    public Phantom phantom;
}
