using UnityEngine;
using System;

[Serializable]
public class Hunter
{
    public float AttackRange;
    public Phantom Phantom;
    public HunterAnimation Anim;
    public Animator[] animators;

    /// <summary>
    /// Kills the victim on every client through the victim's PhotonView.
    /// </summary>
    public void Attack(Victim victim, Transform target)
    {
        victim.photonView.RPC("Kill", PhotonTargets.All);
    }
}
