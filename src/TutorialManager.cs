/*
 * Shows tutorial images one per mouse press while road tiles run in tutorial mode, then
 * deactivates itself and leaves tutorial mode after the last one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	[SerializeField] private List<GameObject> tutorialImages;
	private int currentTutorialImage;

	private void OnEnable()
	{
		currentTutorialImage = 0;
		ActivateNextImage();
		RoadTileManager.Instance.SetTutorialMode(true);
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			currentTutorialImage++;
			ActivateNextImage();
		}
	}

	private void ActivateNextImage()
	{
		for (int i = 0; i < tutorialImages.Count; i++)
		{
			tutorialImages[i].SetActive(i == currentTutorialImage);
		}
		// Past the last index no image matches, so all are hidden first.
		if (currentTutorialImage >= tutorialImages.Count)
		{
			currentTutorialImage = 0;
			gameObject.SetActive(false);
			RoadTileManager.Instance.SetTutorialMode(false);
		}
	}
}
