/*
 * Slides a rating popup down from an offscreen height, lets the player choose a star count, and
 * slides it back up to close. iTween completion callbacks drive the flow: Show starts a move whose
 * end calls OnShowCompleted, which counts the display in PlayerPrefs and lifts the input blocker.
 * Hide raises the blocker before moving away. The stored display count decides whether the never
 * button appears, and Yes and Never both set the ShouldShowRateMePopup key to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class RateMePopup : Singleton<RateMePopup>
{
	[SerializeField] private Vector2 popupCenter;
	[SerializeField] private float upperOffscreenPosition;
	[SerializeField] private float transitionDuration;
	[SerializeField] private float zPosition;
	[SerializeField] private List<GameObject> enabledStars;
	[SerializeField] private List<GameObject> disabledStars;
	[SerializeField] private GameObject inputBlocker;
	[SerializeField] private GameObject neverButton;
	private int currentNumberOfStars;
	
	[SerializeField] private int minNumberOfStarsToRate = 3;
	[SerializeField] private int initialNumberOfSelectedStars = 3;
	[SerializeField] private int numberOfTimesBeforeShowNeverButton = 3;

	public void Show()
	{
		gameObject.SetActive(true);
		StringTable.ReplaceTexts();
		transform.position = new Vector3(0f, upperOffscreenPosition, zPosition);
		// Only y is tweened, so x and z keep the values set on the line above.
		iTween.MoveTo(gameObject, iTween.Hash("y", -0.1, "time", transitionDuration, "oncomplete", "OnShowCompleted", "oncompletetarget", gameObject, "movetopath", false));
		EnableNeverButton();
		MarkStars(initialNumberOfSelectedStars);
	}
	
	public void Hide(GameObject callbackTarget = null, string callback = "")
	{
		DisableInput();
		// A named callback replaces OnHideCompleted and is sent to callbackTarget, or to this
		// object when no target is given.
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0f, upperOffscreenPosition, zPosition), "time", transitionDuration, "oncomplete", string.IsNullOrEmpty(callback) ? "OnHideCompleted" : callback, "oncompletetarget", callbackTarget == null ? gameObject : callbackTarget, "movetopath", false));
	}

	private void EnableNeverButton()
	{
		// The count rises only when a show slide finishes, so with the default threshold of 3 the
		// button first appears on the fourth display.
		int displayedTimes = PlayerPrefs.GetInt("RateMePopupDisplayedTimes", 0);
		if (displayedTimes < numberOfTimesBeforeShowNeverButton)
		{
			neverButton.SetActive(false);
		}
		else
		{
			neverButton.SetActive(true);
		}
	}
	
	private void OnClickNo()
	{
		Hide();
	}
	
	private void OnClickYes()
	{
		PlayerPrefs.SetInt("ShouldShowRateMePopup", 0);
		// Below the threshold Yes still clears the flag but opens nothing.
		if (currentNumberOfStars >= minNumberOfStarsToRate) {
			Application.OpenURL("market://details?id=com.farelostudio.furiousroad");
		}
		Hide();
	}
	
	/// <summary>
	/// Sets the flag and hides the popup.
	/// </summary>
	private void OnClickNever()
	{
		PlayerPrefs.SetInt("ShouldShowRateMePopup", 0);
		Hide();
	}
	
	private void EnableInput()
	{
		inputBlocker.SetActive(false);
	}
	
	private void DisableInput()
	{
		inputBlocker.SetActive(true);
	}
	
	private bool IsInputEnabled()
	{
		return !inputBlocker.activeSelf;
	}

	private void OnShowCompleted()
	{
		PlayerPrefs.SetInt("RateMePopupDisplayedTimes", PlayerPrefs.GetInt("RateMePopupDisplayedTimes", 0) + 1);
		EnableInput();
	}
	
	private void OnHideCompleted()
	{
		DisableInput();
	}
	
	public void MarkStars(int numberOfStars)
	{
		currentNumberOfStars = numberOfStars;
		// disabledStars must hold at least as many entries as enabledStars; with 3 stars, indices
		// 0 to 2 show lit and the rest show unlit.
		for (int i = 0; i < enabledStars.Count; i++)
		{
			disabledStars[i].SetActive(i >= numberOfStars);
			enabledStars[i].SetActive(i < numberOfStars);
		}
	}

	private void Update()
	{
		// Escape is read only while input is enabled, and closes the popup as No does.
		if (IsInputEnabled() && Input.GetKeyUp(KeyCode.Escape))
		{
			OnClickNo();
		}
	}
}
