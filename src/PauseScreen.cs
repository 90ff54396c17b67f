/*
 * Pauses the game by showing its content and setting Time.timeScale to 0, and resumes by hiding
 * the content and restoring 1. IsVisible lets MenuScreen's Escape handling choose between the two.
 */
using UnityEngine;

public class PauseScreen : Singleton<PauseScreen>
{
	#region Serialized Members

	[SerializeField]
	private GameObject content;

	#endregion

	#region Public Members

	public bool IsVisible { get; private set; }

	#endregion

	protected override void SubclassAwake()
	{
		IsVisible = false;
	}

	public void Show()
	{
		content.SetActive (true);
		Time.timeScale = 0;
		IsVisible = true;
	}

	public void Exit()
	{
		content.SetActive (false);
		Time.timeScale = 1;	
		IsVisible = false;
	}
}
