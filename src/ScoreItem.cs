/*
 * Component whose Start and Update bodies are empty, so it adds no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class ScoreItem : MonoBehaviour {
	
	
	void Start () {
	
            }
    void Update () {
	
	}
}
