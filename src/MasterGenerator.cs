/*
 * Spawns waves of NPCs on both sides of the player from a table of wave strings picked by
 * difficulty. Update waits until, outside boss mode, both generators are empty and idle. newString
 * then chooses a string, and sendWave splits it at '-' into two halves that are randomly given to
 * the left and right sides. Each half is a list of gaps, and two coroutines spawn one NPC per
 * frame, linking each to the one ahead through the generator's lastNpc and count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MasterGenerator : MonoBehaviour 
{
	public NpcGenerator leftGenerator;
	public NpcGenerator rightGenerator;
	public CharacterController player;
	public string waveString;
	public List<string>[] waveStrings;

	private int[] rightNumbers;
	private int[] leftNumbers;

	void Start () 
	{
        // There are five tiers, one for each difficulty band in newString; each string is two
        // comma lists of gaps, scaled by 12.5 when placed, joined by one '-'.
        waveStrings = new List<string>[5];
        for (int i = 0; i < 5; i++) 
		{
            waveStrings[i] = new List<string>();
        }
        waveStrings[0].Add("1,2,1-2,2");
        waveStrings[0].Add("2,2-1,1");
        waveStrings[0].Add("4,1-2,2");
        waveStrings[0].Add("2,2,1-4,1");
        waveStrings[0].Add("3-1,1,2");
        waveStrings[0].Add("1,1-1,1");
        waveStrings[0].Add("2,1-2,2");
        waveStrings[0].Add("2,2-1,1,3");
        waveStrings[0].Add("2,2-1,2,1");
        waveStrings[0].Add("2,1,2-1");
        waveStrings[1].Add("2,3,2-1,1,4,3");
        waveStrings[1].Add("2,1.5,2,1-2,4");
        waveStrings[1].Add("1,3,1-2,4,1");
        waveStrings[1].Add("2,1-1.5,2.5,1");
        waveStrings[1].Add("2,2.5-1,1,2,1");
        waveStrings[1].Add("2,1-2,2,2");
        waveStrings[1].Add("1,1,3-1,3,1");
        waveStrings[1].Add("2,3,3-1,3,3");
        waveStrings[1].Add("1,2,2,2-2,3,1,3");
        waveStrings[1].Add("1,3,1-1,2,2,2");
		waveStrings[2].Add("1.5,1,1.5,1-1,3,1,2");
        waveStrings[2].Add("3,2.5,3-1,2,1,1.5");
        waveStrings[2].Add("1.5,2,2,1-3,2,1.5");
        waveStrings[2].Add("4.5,1,1-1,2,1,1,2.5,1");
		waveStrings[2].Add("4,1.5,1.5,1-3,3,1.5,1");
		waveStrings[2].Add("1,3,2-1,1.5,1,2,1");
		waveStrings[2].Add("1,3,1-2,1,3,1");
		waveStrings[2].Add("1,2,1,3,1-1,2,3");
		waveStrings[2].Add("1,4,1,2-1,1,2,1");
		waveStrings[2].Add("1,3,2,1,1-1,2,2,2,2");
		waveStrings[3].Add("3,1,2.5,3,1-1,1,3,1.5,1,2");
		waveStrings[3].Add("1,2.5,1.5,4,1-1,1.5,1,1.5,4");
		waveStrings[3].Add("7,1.5,2,1.5,1-1,3,3,2.5,1,1");
		waveStrings[3].Add("1,3,1,3,1-2.5,1,1.5,1,1");
		waveStrings[3].Add("4.5,1.5,2,1.5,1-1,3,3,2.5,1,1");
		waveStrings[3].Add("1,3,1-1,2,3,1,1");
		waveStrings[3].Add("3,1,2,1-1,2,2,2,2,1,1");
		waveStrings[3].Add("1,3,4,1,2,5-3,3,4,1,5,1,1");
		waveStrings[3].Add("1,3,2,4,1,3-3,1,4,5,1,2,1");
		waveStrings[3].Add("1,5,4,4,1-4,3,2,1,1");
		waveStrings[4].Add("1,3,1.5,5,1-1,1,2.5,1,1,3,1,1.5,1");
		waveStrings[4].Add("2.5,1,1,3,3,2-1,2,1.5,1,3,3,2.5");
		waveStrings[4].Add("3,1,4,1-1,2,2.5,1.5,1,1,3,1");
		waveStrings[4].Add("1,1,2,1-2,1,2,2,1,1");
		waveStrings[4].Add("1,4,5,3,2,1,1-2,4,1,5,1,2,1");
		waveStrings[4].Add("1,4,4,3,2,3,1,4-1,2,1,2,4");
		waveStrings[4].Add("1,4,2,1,5,1-1,1,5,1,2,1,1");
		waveStrings[4].Add("1,2,1,3,1,3,1-1,3,4,1,2,1,1");

		leftGenerator = GameObject.Find("LeftNpcGenerator").GetComponent<NpcGenerator>();
		rightGenerator = GameObject.Find("RightNpcGenerator").GetComponent<NpcGenerator>();
	}

	void Update()
	{
		// Counts below 1 are reset to 0 because the spawners treat a count of exactly 0 as the
		// front NPC.
		if(!GameManager.instance.bossMode && leftGenerator.count < 1 && rightGenerator.count < 1 && !leftGenerator.ongoingBatch && !rightGenerator.ongoingBatch)
		{
			leftGenerator.count = 0;
			rightGenerator.count = 0;
			newString();
			
			if(!waveString.Equals(string.Empty))
			{
				sendWave();
			}
		}
	}

	public void sendWave()
	{
		// Every string in the table has one '-', which halves[1] needs.
		string[] halves = waveString.Split(new char[] {'-'});
		string[] leftParts;
		string[] rightParts;
		if(Random.Range(0, 2) == 0)
		{
			leftParts = halves[0].Split(new char[] { ',' });
			rightParts = halves[1].Split(new char[] { ',' });

		}
		else
		{
			leftParts = halves[1].Split(new char[] { ',' });
			rightParts = halves[0].Split(new char[] { ',' });
		}
		float[] leftWave = new float[leftParts.Length];
		float[] rightWave = new float[rightParts.Length];
		rightNumbers = new int[rightParts.Length];
		leftNumbers = new int[leftParts.Length];
		for(int i = 0; i < leftParts.Length; i++)
		{
			// Invariant culture keeps "1.5" parsing as one and a half under locales that use a
			// decimal comma.
			leftWave[i] = float.Parse(leftParts[i], System.Globalization.CultureInfo.InvariantCulture);
		}
		for(int i = 0; i < rightParts.Length; i++)
		{
			rightWave[i] = float.Parse(rightParts[i], System.Globalization.CultureInfo.InvariantCulture);
		}
		// Each coroutine runs up to its first yield here and sets ongoingBatch before the next
		// Update, so no second wave starts while count is still 0.
		StartCoroutine("spawnLeft", leftWave);
		StartCoroutine("spawnRight", rightWave);
	}

	public IEnumerator spawnLeft(float[] leftWave)
	{
		leftGenerator.npcs.Clear();
		leftGenerator.ongoingBatch = true;
		// The left half is read from its end, so its last gap places the front NPC, while the
		// right half is read in order.
		for(int i = leftWave.Length-1; i >= 0; i--)
		{
			// Yielding first spawns one NPC per frame, starting a frame later.
			yield return false;
			GameObject npc = Instantiate(leftGenerator.prefab);		
			npc.name = "npc";
			npc.transform.SetParent(GameManager.instance.mainObject.transform);
			CharacterController npcSc = npc.GetComponent<CharacterController>();
			Animator anim = npc.transform.FindChild("Rig").GetComponent<Animator>();
			anim.speed = Random.Range(0.8f, 1.2f);
			if(leftGenerator.count == 0)
			{
				leftGenerator.frontNpc = npc;
				npcSc.facingPlayer = true;
				// The front NPC stands 100 units plus gap times 12.5 left of the player, so a gap
				// of 2 puts it 125 away.
				npc.transform.position = player.transform.position + new Vector3(-100-(leftWave[i])*12.5f, 0, 0);
			}
			else
			{
				npcSc.facingPlayer = false;
				npcSc.npcInFront = leftGenerator.lastNpc;
				// Later NPCs trail the previous one by gap times 12.5 further left and 0.01 lower
				// in z.
				npc.transform.position = leftGenerator.lastNpc.transform.position - new Vector3(leftWave[i]*12.5f, 0, 0.01f)*1;
			}
			leftGenerator.count++;
			leftGenerator.lastNpc = npc;
			leftGenerator.npcs.Add(npcSc);
		}
		leftGenerator.ongoingBatch = false;
	}

	public IEnumerator spawnRight(float[] rightWave)
	{
		rightGenerator.npcs.Clear();
		rightGenerator.ongoingBatch = true;
		for(int i = 0; i < rightWave.Length; i++)
		{
			yield return false;
			GameObject npc = Instantiate(rightGenerator.prefab);
			npc.transform.SetParent(GameManager.instance.mainObject.transform);
			npc.name = "npc";
			CharacterController npcSc = npc.GetComponent<CharacterController>();
			Animator anim = npc.transform.FindChild("Rig").GetComponent<Animator>();
			anim.speed = Random.Range(0.8f, 1.2f);
			if(rightGenerator.count == 0)
			{
				rightGenerator.frontNpc = npc;
				npcSc.facingPlayer = true;
				// The right front NPC mirrors the left at 100 plus gap times 12.5 to the right,
				// and 5 higher in z.
				npc.transform.position = player.transform.position + new Vector3(100+(rightWave[i])*12.5f, 0, 5);
			}
			else
			{
				npcSc.facingPlayer = false;
				npcSc.npcInFront = rightGenerator.lastNpc;
				// Multiplying by -1 flips the offset, so each later NPC sits further right and
				// 0.01 higher in z.
				npc.transform.position = rightGenerator.lastNpc.transform.position - new Vector3(rightWave[i]*12.5f, 0, 0.01f)*-1;
			}
			rightGenerator.count++;
			rightGenerator.lastNpc = npc;
			rightGenerator.npcs.Add(npcSc);

		}
		rightGenerator.ongoingBatch = false;
	}

	/// <summary>
	/// Maps difficulty to a tier: below 3.7 gives 0 and each 0.7 step raises it, up to 4 below 6.5.
	/// At 6.5 or more tier stays 0.
	/// </summary>
	public void newString()
	{
		int tier = 0;
        if (GameManager.instance.difficulty < 3.7f)
        {
            tier = 0;
        }
        else if (GameManager.instance.difficulty < 4.4f)
        {
            tier = 1;
        }
        else if (GameManager.instance.difficulty < 5.1)
        {
            tier = 2;
        }
        else if (GameManager.instance.difficulty < 5.8f)
        {
			tier = 3;
		}
        else if (GameManager.instance.difficulty < 6.5f)
        {
			tier = 4;
		}
		int random = 0;
		// Swaps a random entry from index 1 up into slot 0 and uses it, so a tier with two or more
		// strings never gives its previous string twice in a row: [A,B,C] with 2 gives [C,B,A] and
		// picks C, and the next pick is B or A.
		if(waveStrings[tier].Count > 1)
		{
			random = Random.Range(1, waveStrings[tier].Count);
			string chosen = waveStrings[tier][random];
			waveStrings[tier][random] = waveStrings[tier][0];
			waveStrings[tier][0] = chosen;
		}
        // An empty tier leaves waveString as it was.
        if (waveStrings[tier].Count > 0)
        {
            waveString = waveStrings[tier][0];
        }
	}
}
