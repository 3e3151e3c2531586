/*
 * Spins the object about z each frame, optionally bouncing between minAngle and maxAngle by
 * flipping the sign of side.
 */
using UnityEngine;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine.SocialPlatforms;
using ChartboostSDK;
using System.Security.Cryptography.X509Certificates;
using GameAnalyticsSDK;
public class Rotate : MonoBehaviour {
	public bool limited;
	public float maxAngle, minAngle, speed = 1f;
	public int side = 1;
	void Start () {
	
	}
	
	void Update () {
		// Each frame turns deltaTime*10*speed degrees, so speed 1 gives 10 degrees per second in
		// the direction of side.
		transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + new Vector3 (0, 0, Time.deltaTime * 10f * speed * side));
		if (limited) {
			float angle = transform.rotation.eulerAngles.z;
			// eulerAngles.z lies in 0..360, so values below 180 are tested against maxAngle and
			// the rest against minAngle, which therefore must be given in 180..360 form, e.g. 330
			// for -30.
			if (angle < 180) {
				if (angle > maxAngle) {
					side *= -1;
					// Snapping to the limit also sets x and y rotation to zero.
					transform.rotation = Quaternion.Euler (new Vector3 (0, 0, maxAngle));
				}
			} else {
				if (transform.rotation.eulerAngles.z < minAngle) {
					side *= -1;
					transform.rotation = Quaternion.Euler (new Vector3 (0, 0, minAngle));
				}
			}
		}
	}
}
