/*
 * Top bar shown with career panels: it displays total stars out of 36, keeps the coin count
 * current each frame, and forwards its back button to the current panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBar : GenericPanel 
{
	public Text StarsText;

	public Text CoinsText;

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		// 36 is three series of 12 stars each.
		StarsText.text = Career.GetTotalStars() + "/" + 36;
		CoinsText.text = "" + Career.GetCoins();
	}

	//---------------------------------------------------------------------------

	public void BackButton()
	{
		// Back goes to the current panel, not to the bar, so it acts on the screen below.
		CurrentPanel.Back();
	}

	//---------------------------------------------------------------------------

	protected override void Update() 
	{
		base.Update();

		// Updated every frame so purchases show at once.
		CoinsText.text = "" + Career.GetCoins();
	}
}
