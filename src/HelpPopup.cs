/*
 * Popup that pages through three translated help texts; the page index wraps at both ends and is
 * kept between openings.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : GenericPanel
{
    //---------------------------------------------------------------------------

    const int numPages = 3;

    //---------------------------------------------------------------------------

    public Text helpText;

    //---------------------------------------------------------------------------

    int currPage = 0;//current page

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		Refresh();
	}

	//---------------------------------------------------------------------------

	void Refresh()
    {
        // Page index 0 to 2 maps to keys TID_HELP_TEXT_1 to TID_HELP_TEXT_3.
        helpText.text = LanguagePack.GetTranslatedString("TID_HELP_TEXT_" + (currPage + 1));
    }

    //---------------------------------------------------------------------------

    public void Next()
    {
        currPage += 1;
		// From page 2, Next gives 3, which wraps to 0.
		if (currPage == numPages)
		{
			currPage = 0;
		}

        Refresh();
    }

    //---------------------------------------------------------------------------

    public void Previous()
    {
		if (currPage == 0)
		{
			// From page 0, Previous sets 3 and then decrements to 2, the last page.
			currPage = numPages;
		}
        currPage -= 1;

        Refresh();
    }
}
