/*
 * Moves a given object to the picture anchor and reparents it here, enlarges it slightly and hides
 * its RankingItem text.
 */
using UnityEngine;

public class FriendPictureSupport : MonoBehaviour 
{
	[SerializeField]
	private Transform picturePosition;

	public void SetPicture(GameObject gameObject)
	{
		gameObject.transform.position = picturePosition.position;
		gameObject.transform.parent = transform;
		gameObject.transform.localScale = new Vector3(1.08f, 1.08f, 1);
		gameObject.GetComponent<RankingItem>().HideText();
	}
}
