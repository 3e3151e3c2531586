/*
 * Fades a full-screen Image in or out through static state, so any code can call fade once an
 * instance has run Awake. A fade-out takes alpha from 1 to 0 and then hides the object; a fade-in
 * takes it from 0 to 1 and then loads the given level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fader : MonoBehaviour 
{
	private static float fadeSpeed;
	private static Color color;
	private static bool fadeIn;
	private static Image fader;
	private static int level;
	private static bool fading;

	private void Awake()
	{
		fader = gameObject.GetComponent<Image>();
		// As the last sibling it draws over the rest of its parent, and hiding it stops Update
		// until fade reactivates it.
		fader.transform.SetAsLastSibling();
		gameObject.SetActive(false);
	}

	public static void fade(float fadeSpeed, Color color, bool fadeIn, int level)
	{
		fading = true;
		fader.gameObject.SetActive(true);
		Fader.fadeSpeed = fadeSpeed;
		Fader.color = color;
		Fader.fadeIn = fadeIn;
		Fader.level = level;
		if (fadeIn)
		{
			fader.color = new Color(color.r, color.g, color.b, 0f);
		}
		else
		{
			fader.color = new Color(color.r, color.g, color.b, 1f);
		}
	}

	private void Update()
	{
		if (fading)
		{
			if (!fadeIn)
			{
				if (fader.color.a > 0f)
				{
					// Alpha falls by fadeSpeed per second, so a speed of 2 takes about half a
					// second.
					fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, fader.color.a - Time.deltaTime * fadeSpeed);
				}
				else
				{
					fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, 0f);
					fader.gameObject.SetActive(false);
					fading = false;
				}
			}
			else
			{
				if (fader.color.a < 1f)
				{
					fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, fader.color.a + Time.deltaTime * fadeSpeed);
				}
				else
				{
					fading = false;
					Application.LoadLevel(level);
                }
			}
		}
	}
}
