/*
 * Counts a collected doll, then passes the action on to its detection component.
 */
using UnityEngine;

public class TakeDoll : MonoBehaviour
{
    public DollDetection doll;
  

    public void Action()
    {
        GameManager.Instance.CollectedDoll++;
        doll.Action();
    }
}
