/*
 * Sets a Text label on the same object to the translation of its string ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetLabelText : MonoBehaviour 
{
	public string stringID;

	private Text label;
	//---------------------------------------------------------------------------
	
	void Awake()
	{
		label = GetComponent<Text>();
	}

	//---------------------------------------------------------------------------

	void Start () 
	{
		// The label is set once, so a later language change does not update it.
		label.text = LanguagePack.GetTranslatedString(stringID);

	}
}
