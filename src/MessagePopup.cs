/*
 * Shows a modal message with one or two buttons, sliding down from above the screen with iTween
 * and back up on Hide. Each Show overload fills the texts and callbacks through Setup, then
 * animates in. An input-blocker object gates clicks and Escape; OnShowCompleted turns it off, and
 * Hide turns it back on. The popup does not hide itself on click, so a callback has to call Hide,
 * as MenuScreen's coin popup does. Hide clears both callbacks first.
 */
using System;
using UnityEngine;

public class MessagePopup : Singleton<MessagePopup>
{
	#region Serialized Members

	[SerializeField]
	private Vector2 popupCenter;

	[SerializeField]
	private float upperOffscreenPosition;

	[SerializeField]
	private float transitionDuration;

	[SerializeField]
	private tk2dTextMesh title;

	[SerializeField]
	private tk2dTextMesh message;

	[SerializeField]
	private tk2dTextMesh button1Text;

	[SerializeField]
	private tk2dTextMesh button2Text;

	[SerializeField]
	private tk2dUIItem button1;

	[SerializeField]
	private tk2dUIItem button2;

	[SerializeField]
	private float zPosition;

	[SerializeField]
	private GameObject inputBlocker;

	#endregion

	#region Private Members

	/// <summary>
	/// Set by Setup and cleared by Hide; the click handlers skip them when null.
	/// </summary>
	private Action buttonOneCallback;
	private Action buttonTwoCallback;

	#endregion

	public void Show(string titleText, string messageText, string buttonOneText, Action buttonOneCallback)
	{
		Setup (titleText, messageText, buttonOneText, buttonOneCallback);
		Show ();
	}

	public void Show(string titleText, string messageText, string buttonOneText, string buttonTwoText, Action buttonOneCallback, Action buttonTwoCallback)
	{
		Setup (titleText, messageText, buttonOneText, buttonTwoText, buttonOneCallback, buttonTwoCallback);
		Show ();
	}

	private void Setup(string titleText, string messageText, string buttonOneText, Action buttonOneCallback)
	{
		title.text = titleText;
		message.text = messageText;
		this.buttonOneCallback = buttonOneCallback;
		button1Text.text = buttonOneText;

		SetupButtons (1);
	}

	private void Setup(string titleText, string messageText, string buttonOneText, string buttonTwoText, Action buttonOneCallback, Action buttonTwoCallback)
	{
		// Reuses the one-button Setup, which calls SetupButtons(1); SetupButtons(2) below then
		// re-enables and places button two.
		Setup (titleText, messageText, buttonOneText, buttonOneCallback);
		this.buttonTwoCallback = buttonTwoCallback;
		button1Text.text = buttonOneText;
		button2Text.text = buttonTwoText;

		SetupButtons (2);
	}

	private void OnClickButtonOne()
	{
		if(buttonOneCallback != null)
		{
			buttonOneCallback();
		}
	}

	private void OnClickButtonTwo()
	{
		if(buttonTwoCallback != null)
		{
			buttonTwoCallback();
		}
	}

	private void SetupButtons(int numberOfButtons)
	{
		// A single button is centered at world x 0. Two buttons go to x -1 and x 1, keeping their
		// y and z. Any other count changes nothing.
		if(numberOfButtons == 1)
		{
			button2.gameObject.SetActive (false);
			button1.transform.position = new Vector3 (0, button1.transform.position.y, button1.transform.position.z);
		}
		else if (numberOfButtons == 2)
		{
			button2.gameObject.SetActive (true);
			button1.transform.position = new Vector3 (-1, button1.transform.position.y, button1.transform.position.z);
			button2.transform.position = new Vector3 (1, button2.transform.position.y, button2.transform.position.z);
		}
	}

	private void Show()
	{
		gameObject.SetActive (true);

		StringTable.ReplaceTexts ();
		// Each show starts from upperOffscreenPosition, and iTween moves y to -0.1 over
		// transitionDuration. Input stays as the last Hide left it until OnShowCompleted enables
		// it.
		transform.position = new Vector3(0, upperOffscreenPosition, zPosition);

		iTween.MoveTo(gameObject, iTween.Hash(
			"y", -0.1,
			"time", transitionDuration,
			"oncomplete", "OnShowCompleted",
			"oncompletetarget", gameObject,
			"movetopath", false));
	}

	/// <summary>
	/// callbackTarget and callback let a caller receive the completion message instead of
	/// OnHideCompleted; iTween sends it by name to that object.
	/// </summary>
	public void Hide(GameObject callbackTarget = null, string callback = "")
	{
		buttonOneCallback = null;
		buttonTwoCallback = null;
		DisableInput ();

		iTween.MoveTo (gameObject, iTween.Hash (
			"position", new Vector3(0, upperOffscreenPosition, zPosition),
			"time", transitionDuration,
			"oncomplete", (string.IsNullOrEmpty(callback) ? "OnHideCompleted" : callback),
			"oncompletetarget", callbackTarget == null ? gameObject : callbackTarget,
			"movetopath", false));
	}

	private void EnableInput()
	{
		inputBlocker.SetActive (false);
	}

	private void DisableInput()
	{
		inputBlocker.SetActive (true);
	}

	private bool IsInputEnabled()
	{
		// An inactive blocker means input is enabled.
		return !inputBlocker.activeSelf;
	}

	private void OnShowCompleted()
	{
		EnableInput ();
	}

	private void OnHideCompleted()
	{
		DisableInput ();
	}

	void Update()
	{
		// Escape acts like a click on button one.
		if(IsInputEnabled() && Input.GetKeyUp("escape"))
		{
			OnClickButtonOne();
		}
	}
}
