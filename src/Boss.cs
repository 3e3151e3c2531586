/*
 * Runs a boss fight built on attack animations and timed left or right taps. startFight queues
 * shuffled attack animations, and endOfFightAnimation steps through them until "killing" is set.
 * enqueueNewTaps nearly freezes the animator and queues taps from a random line of textAssets[1],
 * each shown as an arrow. hitButtonPressed consumes taps, while Update calls die when a tap is
 * wrong or late, and the isEnding flag makes die run once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Boss : MonoBehaviour 
{
	public static Boss instance;

	public List<string> fightingAnimationList = new List<string>();
	public List<GameObject> tapDirectionSprites = new List<GameObject>();
	public Animator animator;
	public GameObject directionSpriteLeft;
	public GameObject directionSpriteRight;
	public GameObject player;
	public GameObject spider;
	public int fightAnimationsCount;
	public TextAsset[] textAssets;
	public SpriteRenderer hat;
	public Transform anything;
	public GameObject holder;
	private bool isEnding;
	private float tapTime;
	private float delayBetweenTap;
	Queue directionSprites = new Queue();
	Queue queue = new Queue();
	List<int> animationsPlayQue = new List<int>();

	void Awake () 
	{
		instance = this;
	}

	void Start () 
	{
		InputManager.instance.OnClicked += hitButtonPressed;
	}

	public void startFight()
	{
		delayBetweenTap = 1.5f;
		// The opening animation is any index from 0 to 3, since the int Range excludes 4, and a
		// Fisher–Yates shuffle of 1..Count-1 follows; with Count 4 the queue could be [2, 3, 1,
		// 2].
		animationsPlayQue.Add(Random.Range(0, 4));
		int[] order = new int[fightingAnimationList.Count-1];
		for(int i = 0; i < order.Length; i++)
		{
			order[i] = i+1;
		}
		for(int i = 0; i < order.Length; i++)
		{
			int r = Random.Range(i, order.Length);
			int temp = order[r];
			animationsPlayQue.Add(temp);
			order[r] = order[i];
			order[i] = temp;		
		}
		animator.Play(fightingAnimationList[animationsPlayQue[0]]);
		animationsPlayQue.RemoveAt(0);
		fightAnimationsCount--;
	}
	public void hitButtonPressed(bool isRight)
	{		
		if(queue.Count > 0)
		{
			// Each tap restarts the window, so Update allows delayBetweenTap seconds between
			// consecutive taps, not for the whole sequence.
			tapTime = Time.time;
			bool expectedRight = (bool)queue.Dequeue();

			if(isRight != expectedRight)
			{
				die();
			}
			else  
			{
				Destroy(tapDirectionSprites[0]);
				tapDirectionSprites.RemoveAt(0);
			}

			// Once the sequence is cleared the animation resumes at normal speed, undoing the 0.05
			// slow-down; a wrong tap has already ended the fight.
			if(queue.Count == 0 && !isEnding)
			{
				CameraManager.instance.flash(Color.white, 4f);		
				animator.speed = 1f;
			}
		}
    } 

	void Update()
	{
		holder.transform.position = player.transform.position;	
		// This fires only while taps are pending, and die clears the queue, so it cannot repeat.
		if(queue.Count > 0 && tapTime + delayBetweenTap < Time.time)
		{
			die();
		}
	}

	public void grunt()
	{
		AudioManager.instance.playGruntSound();
	}

	private IEnumerator enqueueNewTaps()
	{
		playSound();
		if(!isEnding)
		{
			animator.speed = 0.05f;
			
			string[] moves = textAssets[1].text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			// Each line is one sequence, where "1" is a right tap and "0" a left tap.
			moves = moves[Random.Range(0, moves.Length)].Split(',');
			// Trims the final entry, so a line such as "1,0,1 " ends as "1".
			moves[moves.Length-1] = moves[moves.Length-1].Trim();
			tapTime = Time.time;
			for(int i = 0; i < moves.Length; i++)
			{
				GameObject arrow = null; 
				// Arrows are spaced 5 units apart, 10 units above holder; with 3 moves the x
				// offsets are -7.5, -2.5 and 2.5.
				Vector3 position = new Vector3(holder.transform.position.x+(i-moves.Length/2f)*5, holder.transform.position.y+10, holder.transform.position.z);
				// Entries other than "1" or "0" add no tap or arrow but still leave their gap in
				// the row.
				if(moves[i] == "1")
				{
					queue.Enqueue(true);
					arrow = (GameObject)Instantiate(directionSpriteRight, position, Quaternion.identity);
					tapDirectionSprites.Add(arrow);
				}
				else if(moves[i] == "0")
				{
					queue.Enqueue(false);
					arrow = (GameObject)Instantiate(directionSpriteLeft, position, Quaternion.identity);
					tapDirectionSprites.Add(arrow);
				}
				if(arrow != null)
				{
					arrow.transform.SetParent(holder.transform);
				}
			}
		}
		yield return false;
    }

	public void endOfFightAnimation()
	{
		// When the count runs out, the animator's "killing" flag takes over instead of another
		// attack.
		if(fightAnimationsCount > 0)
		{
			animator.Play(fightingAnimationList[animationsPlayQue[0]]);
			animationsPlayQue.RemoveAt(0);
			fightAnimationsCount--;
		}
		else
		{
			animator.SetBool("killing", true);
		}
	}

	public void endOfFatalityAnimation()
	{    
		animator.speed = 0f;
		GameManager.instance.bossKilled();
		UIManager.instance.newFloatingText(string.Empty, 5);
    }

	public void die()
	{
		if(!isEnding)
		{
			animator.SetBool("dying", true);
			AudioManager.instance.playEnding();

			CameraManager.instance.toggleGrayscale(true, new Color(0f, 0f, 0f, 0.6f));
			AudioManager.instance.playSoundTrack("");
			UIManager.instance.newFloatingText(string.Empty, 6);
			GameManager.instance.state = "bossFightLost";
			CameraManager.instance.flash(Color.red, 1.5f);
			// Slows the game while the loss plays out; gameOver puts timeScale back to 1.
			Time.timeScale = 0.4f;
			isEnding = true;
			animator.speed = 1f;
			// Mirrors the boss when the spider is left of the player.
			if(spider.transform.position.x < player.transform.position.x)
			{
				transform.localScale = new Vector3(-1, 1, 1);
			}
			tapDirectionSprites.ForEach(direction => { Destroy(direction); });
			queue.Clear();
		}
	}

	public void gameOver()
	{
		Time.timeScale = 1f;
		GameManager.instance.gameOver();
		animator.speed = 0f;
	}

	public void hatSwap()
	{
		hat.gameObject.transform.SetParent(anything);
	}

	public void playSound()
	{
		AudioManager.instance.playSpiderSound();
	}

	public void playDeathSound()
	{
		AudioManager.instance.playSpiderDeath();
	}
}
