/*
 * Queues toast messages and shows them one at a time through an Animator. newToast enqueues only
 * while the tutorial is on; Update opens the next toast after its delay and plays Close once its
 * duration has passed, and close can end it early.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using System.Collections;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
using System.Collections.Generic;
public class ToastManager : MonoBehaviour {

	public static ToastManager instance;
	public Text text;
	public bool isOpen, waiting;
	private Animator animator;
	private Queue<ToastInfo> queue;
	private double time;

	void Awake () {
		instance = this;
	}

	void Start (){
		animator = GetComponent<Animator> ();
		queue = new Queue<ToastInfo> ();
	}

	void Update () {
		if (isOpen) {
			waiting = false;
			if (Time.time > time){
				animator.Play ("Close");
				// Pushing the deadline far ahead makes Close play once, not every frame.
				time = Time.time + 1000f;
			}
		} else {
			if(!waiting && queue.Count > 0){
				// waiting stops another toast from being dequeued before isOpen turns true.
				waiting = true;
				ToastInfo info = queue.Dequeue();
				text.text = info.text;
				// Deadline counts from now: delay 2 and duration 5 at t=10 opens at 12 and closes
				// after 17.
				time = Time.time + info.duration + info.delay;
				Invoke ("open", info.delay);
			}
		}
	}

	void open(){
		animator.Play ("Open");
	}

	public void newToast(string text, double duration = 5, float delay = 0){
		if (TutorialManager.instance.tutorialOn) {
			// Created here when newToast runs before Start.
			if (queue == null)
				queue = new Queue<ToastInfo> ();
			ToastInfo info = new ToastInfo ();
			info.text = text;
			info.duration = duration;
			info.delay = delay;
			queue.Enqueue (info);
		}
	}

	public void close(bool clearQueue = false){
		// A zero deadline makes Update close an open toast on the next frame.
		time = 0;
		if (clearQueue)
			queue.Clear ();
	}
}

public class ToastInfo{
	public string text;
	public double duration;
	public float delay;
}
