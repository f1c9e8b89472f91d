/*
 * Upgrade shop: the bar, button, cost and coin icon lists are indexed in parallel by upgrade id.
 * Refresh shows each level and enables a button only when the upgrade is not maxed and the player
 * has enough coins; buying deducts the cost, raises the level and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Upgrade : GenericPanel 
{
	//---------------------------------------------------------------------------

	public List<Image> UpgradeBars;
	public List<Button> UpgradeButtons;
	public List<Text> UpgradeCosts;
	public List<GameObject> CoinImages; 

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		Refresh();
	}

	//---------------------------------------------------------------------------

	public void Refresh()
	{
		for (int i = 0; i < UpgradeBars.Count; i++)
		{
			// Level 2 fills two thirds of the bar.
			UpgradeBars[i].fillAmount = Career.GetUpgradeLevel(i) / 3f;
		}

		for (int i = 0; i < UpgradeButtons.Count; i++)
		{
			// The price depends on the current level, not on the upgrade id.
			UpgradeButtons[i].interactable = !Career.IsMaxUpgrade(i) && Career.GetCoins() >= Career.GetUpgradeCost(Career.GetUpgradeLevel(i));
		}

		for (int i = 0; i < UpgradeCosts.Count; i++)
		{
			UpgradeCosts[i].text = !Career.IsMaxUpgrade(i) ? Career.GetUpgradeCost(Career.GetUpgradeLevel(i)).ToString() : LanguagePack.GetTranslatedString("TID_MAX");
		}

		for (int i = 0; i < CoinImages.Count; i++)
		{
			CoinImages[i].SetActive(!Career.IsMaxUpgrade(i));
		}
	}

	//---------------------------------------------------------------------------

	public void BuyUpgrade(int id)
	{
		// No coin or max check is made here, so this relies on Refresh having disabled buttons
		// that cannot be bought.
		MenuRoot.instance.BuySound.Play();
		int level = Career.GetUpgradeLevel(id);
		Career.AddCoins(-Career.GetUpgradeCost(level));
		Career.SetUpgradeLevel(id, level + 1);

		Refresh();
	}
}
