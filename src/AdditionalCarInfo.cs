using UnityEngine;

public class AdditionalCarInfo : MonoBehaviour
{
	[SerializeField]
	private string carName;

	[SerializeField]
	private int carValue;

	[SerializeField]
	private SpriteRenderer carIcon;

	public string CarName { get { return carName; } }
	public int CarValue { get { return carValue; } }
	public SpriteRenderer CarIcon { get { return carIcon; } }
}
