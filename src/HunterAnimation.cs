using UnityEngine;

public class HunterAnimation : MonoBehaviour
{
    public Phantom phantom;
    public Animator[] Tentacles;
}
