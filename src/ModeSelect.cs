using UnityEngine;

/// <summary>
/// Mode choice panel: it stores the chosen mode in a static that outlives scene loads and that
/// MenuRoot reads on the next menu start, then switches to car selection or the career panel.
/// </summary>
public class ModeSelect : GenericPanel 
{
	//---------------------------------------------------------------------------

	public const int QuickRaceMode	= 0;
	public const int CareerMode		= 1;

	//---------------------------------------------------------------------------

	public static int currentMode	= 0;

	//---------------------------------------------------------------------------

	public GenericPanel TopBar;
	public GenericPanel CarSelectPanel;
	public GenericPanel CareerPanel;

	//---------------------------------------------------------------------------

	public void QuickRace()
	{
		currentMode = QuickRaceMode;
		SwitchTo(CarSelectPanel);
	}

	//---------------------------------------------------------------------------

	public void Career()
	{
		currentMode = CareerMode;
		SwitchTo(CareerPanel);
	}

	//---------------------------------------------------------------------------

	public override void Back()
	{
		// The top bar is a separate panel, so leaving this screen closes it along with the panel.
		TopBar.Close();
		base.Back();
	}
}
