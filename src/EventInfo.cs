/*
 * Event details panel: opening it fills the coin reward per finishing position, shows only the
 * current scenario's picture and titles the header, and Play starts the race through the loading
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventInfo : GenericPanel 
{
	public Text headerText;
	public Text[] coinsForPosText = new Text[5];
	public GameObject[] scenarioImages = new GameObject[3];

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		for (int i = 0; i < coinsForPosText.Length; i++)
		{
			// Index i is zero-based but positions start at 1, so text 0 shows the first-place
			// reward.
			coinsForPosText[i].text = Career.GetCoinsForPos(i + 1).ToString();
		}

		for (int i = 0; i < scenarioImages.Length; i++)
		{
			scenarioImages[i].SetActive(i == Career.currentScenario);
		}

		// Scenario 0, level 2 gives key TID_SCENARIO_1 followed by " 3".
		headerText.text = LanguagePack.GetTranslatedString("TID_SCENARIO_" + (Career.currentScenario + 1)) + " " + (Career.currentLevel + 1);
	}

	//---------------------------------------------------------------------------

	public void Play() 
	{
		Loading.LoadGameplay();
	}
}
