/*
 * Series selection panel: it shows earned stars per series and stores the chosen series as the
 * current scenario before moving to event selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeriesSelect : GenericPanel 
{
	public GenericPanel EventSelectPanel;

	public Text[] StarsText = new Text[3];

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		for (int i = 0; i < 3; i++)
		{
			// 12 is the maximum: four events with up to three stars each, as EventSelect shows.
			StarsText[i].text = Career.GetTotalStars(i) + "/" + 12;
		}
	}

    //---------------------------------------------------------------------------

    public void Select(int id)
    {
        Career.currentScenario = id;

        SwitchTo(EventSelectPanel);
    }
}
