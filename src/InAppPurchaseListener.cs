/*
 * Handles store callbacks sent as messages: records ad removal in preferences, formats fetched
 * prices into StoreMenu's price table, and credits a purchased coin tier to the saved total and to
 * the running game when one exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class InAppPurchaseListener : MonoBehaviour
{
	public void RemoveAds() {
		PlayerPrefs.SetString("AdsRemoved", "true");
		PlayerPrefs.Save();
		 
		Debug.Log("In App Purhcase: ads removed");
    }
	
	public void PricesFetched(string msg)
	{
		// The message is a JSON object mapping each product key to its price text.
		var items = Json.Deserialize(msg) as Dictionary<string, object>;
		
		Debug.Log("Dev: Prices fetched = " + msg);
		
		foreach (KeyValuePair<string, object> pair in items) 
		{
		    Debug.Log(pair.Key + " -> " + pair.Value.ToString());
			
			string price = pair.Value.ToString();
			bool sorted = false;
			if(price.Contains("USD"))
			{
				price = price.Replace("USD","$");
				sorted = true;
			}
			else if(price.Contains("GBP"))
			{
				price = price.Replace("GBP","£");
				sorted = true;
			}
			else if(price.Contains("EUR"))
			{
				price = price.Replace("EUR","€");
				sorted = true;
			}
			else if(price.Contains("JPY"))
			{
				price = price.Replace("JPY","¥");
				sorted = true;
			}
			
			// Without a known currency code, a space is inserted after the leading run of
			// digit-like characters, or before the first one when text leads: "kr12" becomes "kr
			// 12" and "12kr" becomes "12 kr".
			if(!sorted)
			{
				if(charIsNumber(price[0]))
				{
					int ptr=0;
					while(ptr<price.Length && charIsNumber(price[ptr]))
					{
						ptr++;
					}
					price = price.Insert(ptr," ");
					
				}
				else
				{
					int ptr=0;
					while(ptr<price.Length && !charIsNumber(price[ptr]))
					{
						ptr++;
					}
					price = price.Insert(ptr," ");
				}
			}
			
			StoreMenu.tierPrices.Add (pair.Key,price);
		}
	}
	
	private bool charIsNumber(char c)
	{
		// Separators and spaces count as digits, so an amount like "1 234,56" stays one run.
		if(c=='0' || c=='1'  || c=='2'  || c=='3'  || c=='4'  || c=='5'  || c=='6'  || c=='7'  || c=='8'  || c=='9' || c=='.' || c==',' || c==' ')
		{
			return true;
		}
		return false;
	}

	public void PurchaseCompleted(string product)
	{
		Debug.Log ("######  PURCHASE COMPLETED: "+product);
		
		// on ajoute à la persistence
		int n = PlayerPrefs.GetInt("total coins");
		// StoreMenu.tierQuantities maps the product to the coins it grants; the saved total
		// changes even when no game is running.
		n += StoreMenu.tierQuantities[product];
		
		PlayerPrefs.SetInt("total coins",n);
		PlayerPrefs.Save();
		
		if(GameController.instance)
		{
			GameController.instance.totalCoins += StoreMenu.tierQuantities[product];
			GameController.instance.updateCoinCounter();
		}

		GameServices.TrackEvent("Shop","Purchase completed",product);
	}
}
