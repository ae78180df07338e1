using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using BitStrap;
using System.Collections.Generic;

/*
	Only serves the purpose to show where a piece should be dropped to. 
*/
public class CardDropArea : Singleton<CardDropArea>, IDropHandler
{
	public CanvasGroup areaIndicator;
	public Transform areaIndicatorLocation;
	private Graphic uiCollider;

	public float alphaLerpTime = 0.33f;

	void Start()
	{
		//Move canvas group to the global canvas so it can render as full screen
		areaIndicator.transform.SetParent(areaIndicatorLocation, true);
		areaIndicator.alpha = 0;
		// Fetched before ShowArea below, which enables it.
		uiCollider = GetComponent<Graphic>();

		//We need a graphic to recieve our future DragHandler's Drop call so it can be registered as a drop event in another component
		ShowArea();
	}

	public void ShowArea()
	{
		// ShowArea and HideArea switch alpha at once; both need Start to have run so uiCollider is
		// set.
		areaIndicator.alpha = 1;
		uiCollider.enabled = true;
	}

	public void HideArea()
	{
		areaIndicator.alpha = 0;
		// A disabled Graphic is not hit by UI raycasts, so OnDrop stops firing while the area is
		// hidden.
		uiCollider.enabled = false;
	}

	//Simple y = x lerp function for the alpha
	private IEnumerator ChangeAlpha(float target)
	{
		float timePassed = 0;
		float initial = areaIndicator.alpha;
		while (timePassed < alphaLerpTime)
		{
			areaIndicator.alpha = Mathf.Lerp(initial, target, timePassed / alphaLerpTime);
			timePassed += Time.deltaTime;

			yield return null;
		}

		areaIndicator.alpha = target;
	}

	//This function must exists for us to recieve a drop action on this component
	public void OnDrop(PointerEventData eventData) {}
}
