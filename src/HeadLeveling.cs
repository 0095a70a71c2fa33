/*
 * Moves the head between the stand, crouch and crawl anchor transforms to match the controller's
 * pose. Update starts a leveling coroutine when the head is away from the current pose's anchor.
 * current_leveling doubles as a lock, so only one coroutine runs at a time, and the coroutine
 * clears it when it finishes or is cancelled.
 */
using UnityEngine;
using System.Collections;

public class HeadLeveling : MonoBehaviour
{
    public Transform Stand, Crouch, Crawl;
    public float time = 0.25f;

    MoveController mcontrol;

    IEnumerator current_leveling = null;

    void Start()
    {
        mcontrol = Player.Instance.Controller;
    }

    void Update()
    {
        if(current_leveling != null) return; // wait

        if(mcontrol.Pose == CharacterPose.Stand && transform.position != Stand.position)
            Leveling(Stand, CharacterPose.Stand);
        else if(mcontrol.Pose == CharacterPose.Crouch && transform.position != Crouch.position)
            Leveling(Crouch, CharacterPose.Crouch);
        else if(mcontrol.Pose == CharacterPose.Crawl && transform.position != Crawl.position)
            Leveling(Crawl, CharacterPose.Crawl);
    }

    void Leveling(Transform t, CharacterPose? pose = null)
    {
        if(current_leveling == null)
        {
            current_leveling = leveling(t, pose);
            StartCoroutine(current_leveling);
        }
    }

    IEnumerator leveling(Transform t, CharacterPose? pose = null)
    {
        while((transform.position - t.position).sqrMagnitude > 0.01f)
        {
            // Each frame covers the fraction time of the remaining gap, e.g. 0.25 leaves 75% of
            // it, until the head is within 0.1 units and then snaps.
            transform.position = Vector3.Lerp(transform.position, t.position, time);

            // A pose change ends the move where the head is, so the next one starts from there.
            if(pose != null && Player.Instance.Controller.Pose != pose) { current_leveling = null; yield break; } //action canceled

            yield return null;
        }
        transform.position = t.position;

        current_leveling = null;
    }

    public void FillReferences()
    {
        // Anchors are looked up by these exact scene object names.
        Stand = GameObject.Find("head_stand_position").transform;
        Crouch = GameObject.Find("head_crouch_position").transform;
        Crawl = GameObject.Find("head_crawl_position").transform;
    }
}
