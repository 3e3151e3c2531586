/*
 * Eases the player object along x toward the world point under this UI element plus offset,
 * keeping y and z; instance holds the last one awakened.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;

public class UIPlayerChaser : MonoBehaviour {
	public GameObject player;
	public Camera cam;
    public static UIPlayerChaser instance;
	public float offset;

	void Awake () {
		instance = this;
	}

	void Update () {
		// A lerp factor of deltaTime*10 closes about a sixth of the gap per frame at 60 fps.
		player.transform.position = Vector3.Lerp(player.transform.position, new Vector3(cam.ScreenToWorldPoint(new Vector3(transform.position.x, transform.position.y, transform.position.z)).x + offset, player.transform.position.y, player.transform.position.z), Time.deltaTime * 10f);
	}
}
