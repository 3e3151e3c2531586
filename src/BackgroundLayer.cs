/*
 * Scrolls a sprite layer against the main camera for parallax and can split it into two tiling
 * copies. The parent offsets itself each LateUpdate by the camera's travel times parallaxFactor,
 * while its two children leapfrog each other by one sprite width as the camera passes them.
 */
using UnityEngine;

public class BackgroundLayer : MonoBehaviour 
{
	Camera cam;
	Vector2 startingPos;
	Vector2 camStartingPos;
	public float parallaxFactor;
	public bool isRepeating;
	public bool isParent = true;
	public SpriteRenderer[] spriteRenderers;
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer other;
	private float width;
	
	public void Start()
	{
		cam = Camera.main;
		spriteRenderer = GetComponent<SpriteRenderer>();
		width = spriteRenderer.sprite.bounds.size.x;
		if(isParent)
		{
			spriteRenderers = new SpriteRenderer[2];
			cam = Camera.main;
			startingPos = transform.position;
			camStartingPos = cam.transform.position;
			if(isRepeating)
			{
				initRepeat();
			}
		}
	}
	
	public void LateUpdate()
	{
		if(isParent)
		{
			parallaxEffect();
		}
		if(isRepeating && !isParent)
		{
			repeatingEffect();
		}
	}
	
	public void parallaxEffect()
	{
		Vector2 parallax = (Vector2)cam.transform.position - camStartingPos;
		// Example: with factor 0.5, camera travel of 10 units moves the layer 5 units, and z is
		// kept.
		Vector2 pos = startingPos + parallax * parallaxFactor;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
	
	public void repeatingEffect()
	{
		float parallax = cam.transform.position.x - transform.position.x;
		if(parallax > width)
		{
			transform.position = new Vector3(other.transform.position.x + width, transform.position.y, transform.position.z);
		}
		else if(parallax < -width)
		{
			transform.position = new Vector3(other.transform.position.x - width, transform.position.y, transform.position.z);
		}
	}
	
	public void initRepeat()
	{
		// Cleared before cloning so the copies start as non-parents and skip this setup; it is set
		// back to true below.
		isParent = false;
		for(var i = 0; i < 2; i++)
		{
			spriteRenderers[i] = Instantiate(gameObject).GetComponent<SpriteRenderer>();
			spriteRenderers[i].gameObject.name = "Repeater";
			spriteRenderers[i].transform.position = new Vector3((i-1)*width, transform.position.y, transform.position.z);
		}
		// Parenting waits for a second pass so that the second Instantiate does not also copy the
		// first clone.
		for(var i = 0; i < 2; i++)
		{
			spriteRenderers[i].transform.parent = transform;		
		}
		foreach (Transform t in transform)
		{
			if(t.name != "Repeater")
			{
				Destroy(t.gameObject);
			}
		}
		isParent = true;
		spriteRenderers[0].GetComponent<BackgroundLayer>().other = spriteRenderers[1];
		spriteRenderers[1].GetComponent<BackgroundLayer>().other = spriteRenderers[0];
		// After this only the two copies, placed at minus one width and at zero, are drawn.
		Destroy(spriteRenderer);
	}
}
