/*
 * Menu scene entry point: on start it opens the panels for the stored mode, and after a finished
 * career event it moves to the next event or, after the last one, to the series list with the
 * congratulations popup.
 */
using UnityEngine;

public class MenuRoot : MonoBehaviour
{
    public static MenuRoot instance;

	static bool toNextEvent;//из Congratulations в следующий эвент
	
	public GenericPanel MainPanel;

	public GenericPanel TopBar;
    public GenericPanel CareerPanel;
	public GenericPanel EventPanel;
    public GenericPanel SeriesPanel;
	public GenericPanel CongratulationsPanel;

	public AudioSource BuySound;

	//---------------------------------------------------------------------------

    void Awake() 
    {
        // Upgrade reaches BuySound through this reference.
        instance = this;
    }

    //---------------------------------------------------------------------------

    void Start()
    {
		switch (ModeSelect.currentMode)
		{
			case ModeSelect.QuickRaceMode:
				MainPanel.Open();
				break;

			case ModeSelect.CareerMode:
				if (toNextEvent)
				{
					toNextEvent = false;

					// Levels run 0 to 3, so only levels below 3 have a next event.
					if (Career.currentLevel < 3)
					{
                        Career.currentLevel += 1;
						EventPanel.Open();
					}
					else
					{
                        SeriesPanel.Open();
						// SeriesPanel opens first so SwitchTo records it as the back panel of
						// CongratulationsPanel.
						SeriesPanel.SwitchTo(CongratulationsPanel);
					}
				}
				else
				{
					CareerPanel.Open();
				}
				TopBar.Open();
				break;
		}
    }

	//---------------------------------------------------------------------------

	public static void NextEvent()
	{
		// Sets the flag read by the next menu Start, so it must be called before the menu scene
		// loads.
		toNextEvent = true;
	}
}
