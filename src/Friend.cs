/*
 * Stores a name, an id, a texture and a high score; its methods are empty.
 */
using UnityEngine;

public class Friend : MonoBehaviour 
{
	public string name;
	public string id;
	public Texture2D profileTexture;
	public int highScore;

	void Start () 
	{
	
	}

	void Update () 
	{
	
	}

	public void getTexture()
	{
	}
}
