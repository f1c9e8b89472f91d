/*
 * Shows a logo that fades in, holds and fades out over duration seconds, then activates the next
 * panel and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Logo : MonoBehaviour 
{
	//---------------------------------------------------------------------------

	public Image logoSprite;

	public GameObject nextPanel;

    //---------------------------------------------------------------------------

    float timer;

	public float duration = 4f;

	//---------------------------------------------------------------------------

	void Start () 
	{
		logoSprite.canvasRenderer.SetAlpha(0);
	}

	//---------------------------------------------------------------------------

	void Update () 
	{
		if (timer < 1.2f)
		{
			// Alpha is timer minus 0.2: below zero for the first 0.2 s, reaching 1 at 1.2 s.
			logoSprite.canvasRenderer.SetAlpha(timer - 0.2f);
		}
		else
		if (timer > duration - 1.2f)
		{
			// With duration 4 this falls from 1 at 2.8 s to 0 at 3.8 s.
			logoSprite.canvasRenderer.SetAlpha(duration - timer - 0.2f);
		}
		else
		{
			logoSprite.canvasRenderer.SetAlpha(1);
		}

		timer += Time.deltaTime;
		if (timer > duration)
		{
			nextPanel.SetActive(true);
			gameObject.SetActive(false);
		}
	}
}
