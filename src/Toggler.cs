/*
 * Plays Animator state on or off to match a bool; update is lower-case, so Unity does not call it
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class Toggler : MonoBehaviour
{
    public Animator animator;
    public void update(bool isOn){
        if(isOn)
            animator.Play("on");
        else
            animator.Play("off");
    }
}
