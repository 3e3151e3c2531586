/*
 * Holds a picture, an id and a static score; both hooks are empty.
 */
using UnityEngine;
using Facebook;

public class FacebookController : MonoBehaviour 
{
	public GameObject profilePicture;
	public string friendId;
	public static int scoreInFacebook;

	void Start () {

	}

	void Update () 
	{
	}
}
