/*
 * Sets hasCollided on the first collision with an object named "Water"; this class never clears
 * it.
 */
using UnityEngine;

public class CarRespawner : MonoBehaviour
{
	[HideInInspector]
	public bool hasCollided;
	[HideInInspector]
	public Transform carRespawnPosition;

	private void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.gameObject.name == "Water" && !hasCollided)
		{
			hasCollided = true;
		}
	}
}
