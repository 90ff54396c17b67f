/*
 * Shows one car in a shop list with its name, price and icon, and keeps ownership in PlayerPrefs
 * under the car's name as key, with the balance under "Coins". Init must run before use. Buying
 * goes through MessagePopup with No/Yes callbacks, and Update repaints the background and hides
 * the price once the car is owned.
 */
using UnityEngine;

public class CarButton : MonoBehaviour
{
	private bool isPressed;
	private bool isPurchased;	
	
	[SerializeField]
	private SpriteRenderer carIcon;

	[SerializeField]
	private Renderer checkIcon;

	[SerializeField]
	private tk2dSprite background;

	[SerializeField]
	private tk2dTextMesh carNameLabel;

	[SerializeField]
	private tk2dTextMesh carValueLabel;

	private string carName;
	private int carValue;

	private void Awake()
	{
		checkIcon.gameObject.SetActive(false);
		carValueLabel.gameObject.SetActive(true);
	}

	public void Init(string _carName, int _carValue, SpriteRenderer _carIcon)
	{
		carName = _carName;
		carValue = _carValue;
		carNameLabel.text = carName;
		carValueLabel.text = carValue.ToString() + " coins";
		carIcon.sprite = _carIcon.sprite;

		// Free cars are written as owned, so the read below reports them as purchased.
		if(carValue == 0)
		{
			PlayerPrefs.SetInt(carName, 1);
		}

		isPurchased = PlayerPrefs.GetInt(carName, 0) > 0;

	}
	
	private void Pressed()
	{
		if (isPurchased)
		{
			isPressed = true;
		}
		else
		{
			Singleton<MessagePopup>.Instance.Show("Buy new car", "Do you want to buy this car?", "No", "Yes", CloseMessagePopup, ConfirmPurchase );

		}
	}

	private void CloseMessagePopup()
	{
		Singleton<MessagePopup>.Instance.Hide();
	}

	private void ConfirmPurchase()
	{
		// Example: with 500 coins and a price of 300, the balance drops to 200 and the car is
		// marked owned. With 200 coins, the else branch runs instead.
		if (PlayerPrefs.GetInt("Coins") >= carValue)
		{
			
			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - carValue);
			PlayerPrefs.SetInt(carName,1);
			isPurchased = true;
			CloseMessagePopup();
		}
		else
		{
			Singleton<MessagePopup>.Instance.Hide(this.gameObject, "ShowNotEnoughCoins");
		}
	}
	
	private void ShowNotEnoughCoins()
	{
		Singleton<MessagePopup>.Instance.Show("Not enough coins", "You need more coins to buy this car", "Ok", CloseMessagePopup);

	}
	
	private void Update()
	{
		if (isPressed)
		{
			background.color = new Color(0, 0.309f, 0.027f);
		}
		else
		{
			background.color = Color.gray;
		}
		
		// Once hidden, the price label is never shown again by this class.
		if (isPurchased)
		{
			carValueLabel.gameObject.SetActive(false);
		}
	}
	
	public float GetHeight()
	{
		return 0.1f;
	}
	
	public bool IsPressed
	{
		get { return isPressed; }
		set { isPressed = value; }
	}
}
