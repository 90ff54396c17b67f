/*
 * When this object's collider is clicked, calls the named callback on callbackTarget, passing
 * index.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	[SerializeField] private GameObject callbackTarget;
	[SerializeField] private string callback;
	[SerializeField] private int index;
	
	private void OnMouseDown()
	{
		if (callbackTarget != null)
		{
			callbackTarget.SendMessage(callback, index);
		}
	}
}
