using UnityEngine;
using System.Collections.Generic;

// The coin store: one button and one price text per coin pack.
public class StoreMenu : MonoBehaviour {

	public enum WHERE_FROM {CONTINUE, CHARACTER_SELECT};

	// product id -> price text, filled when the prices arrive
	public static Dictionary<string, string> tierPrices = new Dictionary<string, string>();
	// product id -> coins in the pack
	public static Dictionary<string, int> tierQuantities = new Dictionary<string, int>() {
		{"com.ralnozo.vault.buycoins1", 500},
		{"com.ralnozo.vault.buycoins2", 1500},
		{"com.ralnozo.vault.buycoins3", 5000}
	};

	private string[] productIds = new string[] {
		"com.ralnozo.vault.buycoins1",
		"com.ralnozo.vault.buycoins2",
		"com.ralnozo.vault.buycoins3"
	};

	public SimpleButton[] packButtons;
	public TextComponent[] priceTexts;

	private WHERE_FROM whereFrom;

	public void open(WHERE_FROM from)
	{
		whereFrom = from;
		gameObject.SetActive(true);

		for(int i = 0; i < productIds.Length; i++)
		{
			if(tierPrices.ContainsKey(productIds[i]))
			{
				priceTexts[i].setStringValue(tierPrices[productIds[i]]);
			}
		}
	}

	public void close()
	{
		gameObject.SetActive(false);

		// character select made these unclickable when it opened the store
		if(whereFrom == WHERE_FROM.CHARACTER_SELECT)
		{
			EndScreen endScreen = GameController.instance.endScreen;
			endScreen.backButton.setClickable(true);
			endScreen.leftArrowButton.setClickable(true);
			endScreen.rightArrowButton.setClickable(true);
			endScreen.selectButton.setClickable(true);
		}
	}

	void Update()
	{
		for(int i = 0; i < productIds.Length; i++)
		{
			if(packButtons[i].isPressed())
			{
				GameServices.PurchaseConsumableInApp(productIds[i]);
			}
		}
	}
}
