/*
 * Builds one selectable button per car prefab inside a scrollable list and keeps one button
 * pressed at a time. Init must run before Update does anything useful (MenuScreen calls it on
 * awake). It creates each button from the car's AdditionalCarInfo, stacks the buttons downward and
 * sizes the scroll content. Every frame, Update polls the buttons. When a button other than the
 * current one reports pressed, the old one is released and the new index goes into
 * pressedButtonIndex, which MenuScreen reads to pick the race car.
 */
using System.Collections.Generic;
using RacingGameKit;
using UnityEngine;

public class CarsMenu : MonoBehaviour
{
	#region Serialized members

	[SerializeField]
	public List<GameObject> carList;

	[SerializeField]
	private CarButton carButtonPrefab;

	[SerializeField]
	private tk2dUIScrollableArea scrollableArea;

	[SerializeField]
	private Vector3 initialPosition;

	[SerializeField]
	private float verticalOffset;

	[SerializeField]
	private Race_Manager raceManager;

	#endregion

	#region Private members

	private List<CarButton> carButtonList;
	
	#endregion

	#region Public members

	public Race_Manager RaceManager
	{
		get
		{
			return raceManager;
		}
		set
		{
			raceManager = value;
		}
	}

	public int pressedButtonIndex;

	#endregion

	public void Init()
	{
		carButtonList = new List<CarButton>();
		pressedButtonIndex = 0;

		foreach (var item in carList)
		{
			var newButton = (CarButton)Instantiate(carButtonPrefab, Vector3.zero, Quaternion.identity);
			newButton.Init(item.GetComponent<AdditionalCarInfo>().CarName, item.GetComponent<AdditionalCarInfo>().CarValue, item.GetComponent<AdditionalCarInfo>().CarIcon);
			carButtonList.Add(newButton);
			AddItemToScrollableArea(newButton);
		}

		// carList must hold at least one car, because index 0 is read here. That first button
		// starts selected, matching pressedButtonIndex 0.
		carButtonList[0].IsPressed = true;
		// Leaves room for one extra row. For example, 3 buttons of height 1 with an offset of 0.2
		// give (3+1)*(1+0.2)+0.2 = 5.0.
		scrollableArea.ContentLength = (carButtonList.Count + 1 ) * (carButtonList[0].GetHeight() + verticalOffset) + verticalOffset;
	}

	private void AddItemToScrollableArea(CarButton item)
	{
		item.transform.parent = scrollableArea.contentContainer.transform;
		// Uses Count-1 because the button is added to carButtonList before this call. The first
		// button lands at initialPosition and each later one sits one row (height plus offset)
		// lower.
		item.transform.localPosition = initialPosition + Vector3.down  * (item.GetHeight() + verticalOffset) * (carButtonList.Count - 1);
	}

	private void CheckPressedButtons()
	{
		// If several other buttons report pressed in the same frame, the highest index wins. The
		// previous button is cleared only when such a button was found.
		int currentPressedItemIndex = -1;
		for(int i = 0 ; i < carButtonList.Count ; i++)
		{
			if(carButtonList[i].IsPressed && i != pressedButtonIndex)
			{
				currentPressedItemIndex = i;
			}
		}
	
		if(currentPressedItemIndex > -1)
		{
			carButtonList[pressedButtonIndex].IsPressed = false;
			pressedButtonIndex = currentPressedItemIndex;
		}
	}

	void Update()
	{
		CheckPressedButtons();
	}
}
