/*
 * In the editor outside play mode, raises Carousel.screenRatio to the widest screen-to-reference
 * width ratio seen before each render.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class GetGameWidthFromEditor : MonoBehaviour 
{
	Carousel carousel;
	CanvasScaler canvas;

	void OnPreRender()
	{
		if(Application.isEditor)
		{
			if(Application.isPlaying)
			{
				return;
			}
			
			if(carousel == null)
			{
				carousel = GameObject.Find("Carousel").GetComponent<Carousel>();
			}
			if(canvas == null)
			{
				canvas = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
			}
			// It only ever rises: 1920 over 1280 gives 1.5, and a later ratio of 1.2 is ignored.
			if(Screen.width/canvas.referenceResolution.x > carousel.screenRatio)
			{
				carousel.screenRatio = Screen.width/canvas.referenceResolution.x;
			}
		}
	}
}
