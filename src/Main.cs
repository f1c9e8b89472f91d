/*
 * Main menu panel with a quit button and a counter button that calls Career.GiveAll.
 */
using UnityEngine;

public class Main : GenericPanel
{
	int devCounter;

    public void Exit()
    {
        Application.Quit();
    }

	public void DevButton()
	{
		devCounter++;
		// Only the tenth press fires it; later presses do nothing.
		if (devCounter == 10)
		{
			Career.GiveAll();
		}
	}
}
