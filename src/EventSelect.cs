/*
 * Lists the four events of the current scenario, showing earned stars and unlocking each event
 * once the one before it has a star; choosing one stores it as the current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventSelect : GenericPanel 
{
	public GenericPanel EventPanel;

	public Button[] events = new Button[4];

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		for (int i = 0; i < 4; i++)
		{
			for (int j = 1; j <= 3; j++)
			{
				// Each button needs children named Star1 to Star3; star j shows when the event has
				// at least j stars.
				events[i].transform.FindChild("Star" + j).gameObject.SetActive(Career.GetStars(Career.currentScenario, i) >= j);
			}

			if (i > 0)
			{
				// Button 0 is never changed here, so the first event stays as set in the scene.
				events[i].interactable = Career.GetStars(Career.currentScenario, i - 1) > 0;
			}
		}
	}

	//---------------------------------------------------------------------------

	public void Select(int id)
	{
		Career.currentLevel = id;

		SwitchTo(EventPanel);
	}
}
