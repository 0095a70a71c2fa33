/*
 * Action attacks the victim only when the detection point is within the hunter's attack range of
 * the player, comparing squared distances, and hides this object once the victim is dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackVictim : MonoBehaviour {

	public Hunter hunter;
	public Victim victim;
	public VictimDetection victim_detection;
	public Image image;
	
	void Start () {
		hunter = GameManager.Instance.Hunter;
	}
	
	public void Action(){
		if((victim_detection.transform.position - Player.Instance.transform.position).sqrMagnitude < hunter.AttackRange * hunter.AttackRange)
		{
			hunter.Attack(victim, victim_detection.transform);
		}

		if(victim.Dead)
			gameObject.SetActive(false);
	}
}
