/*
 * Base for every menu panel. One static CurrentPanel marks the panel that takes the Escape key,
 * and each panel's BackPanel link is set by SwitchTo so Back can reopen the panel it came from.
 * Popups open over the caller without closing it. Opening a panel zeroes its alpha, which Update
 * then fades back to 1, and a panel with a CameraPosition moves the main camera's parent there.
 */
using UnityEngine;

public class GenericPanel : MonoBehaviour
{
    public static GenericPanel CurrentPanel;

    public bool isPopup;
    public GenericPanel BackPanel;

    public Transform CameraPosition;

    //---------------------------------------------------------------------------

    CanvasGroup canvasGroup;

    //---------------------------------------------------------------------------

    protected virtual void Awake()
    {
        // A CanvasGroup is added when missing because Open and Update write its alpha.
        canvasGroup = GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        // The first panel to wake becomes current and places the camera, so startup needs no Open
        // call.
        if (CurrentPanel == null)
        {
            CurrentPanel = this;

            if (CameraPosition != null)
            {
                Camera.main.transform.parent.position = CameraPosition.position;
                Camera.main.transform.parent.rotation = CameraPosition.rotation;
            }
        }
    }

    //---------------------------------------------------------------------------

    public void SwitchTo(GenericPanel Panel)
    {
        Panel.Open();

        // Only a full panel replaces the caller; a popup leaves it visible underneath.
        if (!Panel.isPopup)
        {
            Close();
        }

		Panel.BackPanel = this;
		
        CurrentPanel = Panel;
    }

	//---------------------------------------------------------------------------

	public virtual void Close()
    {
        gameObject.SetActive(false);
    }

	//---------------------------------------------------------------------------

	public virtual void Open()
    {
        // Activating first matters: a panel never active before gets Awake here, which assigns
        // canvasGroup before alpha is set.
        gameObject.SetActive(true);

        canvasGroup.alpha = 0;
		
		if (CameraPosition != null)
		{
			Camera.main.transform.parent.position = CameraPosition.position;
			Camera.main.transform.parent.rotation = CameraPosition.rotation;
		}
    }

    //---------------------------------------------------------------------------

    public virtual void Back()
    {
        // BackPanel is read unchecked, so it must be assigned. The caller closes unless it returns
        // to a popup, and the previous panel reopens only when this one was a full panel, since a
        // popup left it open.
        if (!BackPanel.isPopup)
        {
            Close();
        }

        if (!isPopup)
        {
            BackPanel.Open();
        }

        CurrentPanel = BackPanel;

        // A panel opened directly, without SwitchTo, has no back link, so it gets one back here.
        if (CurrentPanel.BackPanel == null)
        {
            CurrentPanel.BackPanel = this;
        }
    }

    //---------------------------------------------------------------------------

    protected virtual void Update()
    {
        if (CurrentPanel == this && Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }

        if (isPopup)
        {
            // Unscaled time keeps the fade running while the game is paused; popups reach full
            // alpha in 0.1 s, other panels in 0.25 s.
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, Time.unscaledDeltaTime * 10f);
        }
        else
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, Time.unscaledDeltaTime * 4f);
        }
    }
}
