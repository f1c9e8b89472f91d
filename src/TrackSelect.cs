/*
 * Quick race track choice: it sets the scenario, starts at level 0 and loads gameplay directly.
 */
using UnityEngine;

public class TrackSelect : GenericPanel 
{
    //---------------------------------------------------------------------------

    public void Select(int id)
    {
		Career.currentScenario = id;
		Career.currentLevel = 0;

		Loading.LoadGameplay();
    }
}
