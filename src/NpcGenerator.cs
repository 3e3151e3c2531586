/*
 * Prepares the character prefab for one side and keeps this spawner at a fixed offset from the
 * player. Start writes generator, side and a non-player flag onto the loaded prefab asset, so
 * copies instantiated from it carry them; OnEnable resets count and ongoingBatch on each enable.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine.SocialPlatforms;
using ChartboostSDK;
using System.Security.Cryptography.X509Certificates;
using GameAnalyticsSDK;
public class NpcGenerator : MonoBehaviour {
	public int side, count, maxCount;
	public GameObject prefab;
	public CharacterController prefabSc;
	public GameObject lastNpc, player;
	public bool ongoingBatch;
	public GameObject frontNpc;
	public Vector3 offset;
    public List<CharacterController> npcs;

	void Start () {
		offset = transform.position;
		player = GameObject.FindWithTag ("Player");
		prefab = Resources.Load<GameObject> ("Prefabs/Character" + side.ToString());
		// Yaw is side*90-90 degrees: side 1 gives 0 and side 2 gives 90.
		prefab.transform.localRotation = Quaternion.Euler (new Vector3 (0, side * 90f - 90f, 0));
		prefabSc = prefab.GetComponent<CharacterController> ();
		prefabSc.generator = this;
		prefabSc.isPlayer = false;
		prefabSc.side = side;

	}

	void OnEnable () {
		count = 0;
		ongoingBatch = false;
	}
	
	// Update is called once per frame
	void Update () {
		// offset is the starting world position, so a spawner begun at (5,0,0) stays 5 units along
		// x from the player; an object tagged Player must have been found in Start.
		transform.position = player.transform.position + offset;
	}
}
