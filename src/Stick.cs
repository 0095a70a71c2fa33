/*
 * UI area for the move stick; a pointer entering it starts stick tracking.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Stick : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public void OnPointerEnter(PointerEventData eventData)
	{
		TouchInput.instance.StickBegin(eventData.pointerId);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
			
	}
}
