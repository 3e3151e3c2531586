/*
 * Drives both the player and the enemy characters of a side-view melee game from one component,
 * switched by isPlayer. The player turns input events into a queue of left and right actions, and
 * each action starts a dash with a range trigger and a stopper placed 20 units ahead. Trigger
 * contacts with the stopper, the range collider or the player body then decide a miss, a kill or
 * the player's death. NPCs walk along x at a speed scaled by difficulty. The statics player and
 * lastHitNpc are shared by every instance, and animation events animHit and animHitComplete move
 * the state field forward mid-animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterController : MonoBehaviour
{
    public Animator anim;
    public GameObject rig;
    public bool isPlayer;
    public float shakeDuration=0.55f;
	public float speed = 1.0f;
	public float magnitude = 5.0f;              //magnitude of shake (i.e. intensity of shake effect)


    public GameObject npcInFront; // only for npcs
    public bool facingPlayer; //only for npcs
    public int side;
    public NpcGenerator generator;//only for npcs
    public NpcGenerator leftGenerator;
    public NpcGenerator rightGenerator;

    /// <summary>
    /// Written by killed, hit, gotHit, animHit and animHitComplete, and passed to the Animator's
    /// State integer for living NPCs.
    /// </summary>
    public int state; // -1:dead, 0:walking, 1:attacking, 2:orgel(blockable), 3:late orgel, 4:got hit

    // npc appereance cover
    public SpriteRenderer sr1;
    public SpriteRenderer sr2;
    public SpriteRenderer sr3;
    public SpriteRenderer sr4;
    public SpriteRenderer sr5;
    public SpriteRenderer sr6;
    public SpriteRenderer sr7;
    public SpriteRenderer sr8;
    public SpriteRenderer sr9;
    public SpriteRenderer sr10;
    public string gotHitAnimationName;
    /// <summary>
    /// Current random camera offset, recomputed each frame by Shake.
    /// </summary>
    float x;
    float y;
    public float npcAnimationSpeed;
    public int hitSide;
    /// <summary>
    /// Holds -1 or 1 per input; updateInput takes at most one per frame, and -1 leads to
    /// leftAction.
    /// </summary>
    public Queue<int> actionQueue;
    public bool endingNpc;
    public GameObject head;
    /// <summary>
    /// Update plays the got-hit animation once Time.time passes this value; pushing it 99999
    /// seconds ahead prevents that replay.
    /// </summary>
    public double deathTime;
    public GameObject effectRotator;
    public Animator shieldEffect;
    public SpriteRenderer flasher;
    public GameObject profilePicture;
    public SpriteRenderer profileBorder;
    public bool randomGotHitString;

    //for player only
    public BoxCollider2D rangeCollider;
    public GameObject stopper;
    public string playerState; // standing,dying,running,recoveringAfterMiss, recoveringAfterHit(Player stops)
    public string previousPlayerState;
    public LineRenderer cloak;
    public CharacterController enemy;
    /// <summary>
    /// End time of the miss recovery, set when the stopper is reached without a hit.
    /// </summary>
    public double duration;
    /// <summary>
    /// End time of the hit recovery: 0.4 s after a swing, 0.35 s after a kill.
    /// </summary>
    public double duration3;
    public string hitString; //name of hit animation
    public SpriteRenderer weapon;
    public SpriteRenderer hat;
    public int actionSide;
    public GameObject hand;
    /// <summary>
    /// When true, a stopper contact ends the dash as standing without counting a miss, and the flag
    /// is cleared.
    /// </summary>
    public bool lastHitProcced;

    /// <summary>
    /// Sets the static player in Awake so instances can read it in Update.
    /// </summary>
    void Awake()
    {
        anim = rig.GetComponent<Animator>();
        if (isPlayer)
        {
            player = this;
        }
    }

    /// <summary>
    /// The player parents its weapon to the hand so it follows the rig, and subscribes
    /// hitButtonPressed to input; OnDestroy removes the handler.
    /// </summary>
    void Start()
    {
        playerState = "standing";
        actionQueue = new Queue<int>();
        npcAnimationSpeed = 1;
        if (isPlayer)
        {
            playerState = "standing";

            weapon.transform.parent = hand.transform;
            anim.Play(WeaponManager.instance.getIdleAnimationString(false));
            InputManager.instance.OnClicked += hitButtonPressed;
            side = 1;
            anim.SetBool("IsPlayer", true);
            WeaponManager.instance.updateSelectedWeapon(weapon);
            if (!HatManager.instance.dropped)
            {
                HatManager.instance.updateSelectedHat(hat);
            }
        } else
        {
            anim.SetBool("IsPlayer", false);
        }
    }
    private void OnDestroy()
    {
        InputManager.instance.OnClicked -= hitButtonPressed;
    }

    /// <summary>
    /// Order per frame: a dead NPC's delayed got-hit animation, player input, NPC movement,
    /// Animator parameters, the end-of-round freeze, then animator speed for the current
    /// playerState.
    /// </summary>
    void Update()
    {
        // die(false) sets deathTime to the current time, so this fires on the next frame;
        // die(true) sets it far ahead, so the animation is skipped.
        if (!isPlayer && (gameObject.tag == "Dead") && (Time.time - deathTime > 0f))
        {
            if (!randomGotHitString)
            {
                anim.Play(WeaponManager.instance.getGotHitAnimationString());
            }
            else
            {
                anim.Play(WeaponManager.instance.getRandomGotHitString());
            }
            deathTime = Time.time + 99999;
        }
        if (isPlayer && GameManager.instance.state == "playing")
        {
            updateInput();
        }
        if (!isPlayer && (tag != "Dead"))
        {
            npcLogic();
        }

        updateAnimations();

        // Once the player is dying, each living NPC freezes its animator and fades out through
        // die(true); endingNpc limits this to one call per character.
        if (player.playerState == "dying")
        {
            if (!endingNpc)
            {
                endingNpc = true;
                if (!isPlayer && (tag != "Dead"))
                {
                    anim.enabled = false;
                    StartCoroutine("die", true);
                }
            }
        }
        if (playerState == "recoveringAfterHit")
        {
            // Hit recovery ends only after animHit has set state to 2 and duration3 has passed.
            if (state == 2)
            {
                if (duration3 < Time.time)
                {
                    anim.speed = 1f;
                    if (playerState != "dying")
                    {
                        playerState = "standing";
                    }
                }
            }
        }
        else if (playerState == "recoveringAfterMiss")
        {
            anim.speed = 1;
            if (duration < Time.time)
            {
                anim.speed = 1f;
                if (playerState != "dying")
                {
                    playerState = "standing";
                }

            }
        }
        else if (playerState == "running")
        {
            // While dashing, the attack animation is requested every frame at speed 3 until a
            // trigger contact changes playerState.
            anim.speed = 3;
            anim.Play(hitString);
            WeaponManager.instance.playEffect();
        }
        else if (playerState == "dying")
        {
            anim.speed = 1;
        }
        else if (isPlayer && playerState == "standing")
        {
            anim.speed = 1;
        }
    }

    void updateAnimations()
    {
        if (!isPlayer)
        {
            if (!CompareTag("Dead"))
            {
                // Speed is horizontal speed divided by 30, so an NPC moving at 30 units per second
                // gives 1.
                anim.SetFloat("Speed", Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) / 30f);
                anim.SetInteger("State", state);
                anim.speed = npcAnimationSpeed;
            }
        }
        else
        {
            if (playerState == "standing")
            {
                // previousPlayerState holds last frame's value, so the 0.4 s crossfade to idle
                // runs only on the frame the player becomes standing.
                if (previousPlayerState != "standing")
                {
                    anim.CrossFade(WeaponManager.instance.getIdleAnimationString(true), 0.4f);
                }
            }
            previousPlayerState = playerState;
        }
    }

    void updateInput()
    {
        // Only one queued action runs per frame. hit switches to running, so the rest waits until
        // the player is standing or recovering after a hit again.
        if (playerState == "standing" || playerState == "recoveringAfterHit")
        {
            if (actionQueue.Count > 0)
            {
                if (actionQueue.Dequeue() == -1)
                {
                    leftAction();
                }
                else
                {
                    rightAction();
                }
            }
        }
    }


    /// <summary>
    /// Faces side 1 (rotation 0) before hitting; rightAction faces side -1.
    /// </summary>
    public void leftAction()
    {
        if (side != 1)
        {
            turnRight();
        }
        hit();
    }
    public void rightAction()
    {
        if (side != -1)
        {
            turnLeft();
        }
        hit();
    }
    /// <summary>
    /// Before queuing, a pending got-hit animation of the last killed NPC plays at once and its
    /// deathTime is pushed away, so Update does not replay it.
    /// </summary>
    public void hitButtonPressed(bool isRight)
    {
        if (playerState == "standing" || playerState == "recoveringAfterHit")
        {
            if (CharacterController.lastHitNpc != null)
            {
                lastHitNpc.anim.Play(WeaponManager.instance.getGotHitAnimationString());
                lastHitNpc.deathTime = Time.time + 99999;
                CharacterController.lastHitNpc = null;
            }
            if (isRight)
            {
                actionQueue.Enqueue(-1);
            }
            else
            {
                actionQueue.Enqueue(1);
            }
        }
    }

    /// <summary>
    /// A living walking NPC moves at difficulty * side * 10 along x, so difficulty 2 and side -1
    /// give (-20, 0). On the frame its npcInFront is gone or dead, it becomes facingPlayer and the
    /// generator's frontNpc instead of moving. When the player is dying, every NPC stops and its
    /// animation freezes.
    /// </summary>
    void npcLogic()
    {
        if (player.playerState != "dying")
        {
            if ((state == 0))
            {
                if (!facingPlayer)
                {
                    if ((npcInFront == null) || npcInFront.tag == "Dead")
                    {
                        facingPlayer = true;
                        if (generator != null)
                        {
                            generator.frontNpc = gameObject;
                        }
                    }
                    else
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2((GameManager.instance.difficulty) * side * 10, 0f);
                    }
                }
                else
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2((GameManager.instance.difficulty) * side * 10, 0f);

                }
            }
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            anim.speed = 0f;
        }
    }

    public void delayedProfileFadeOut()
    {
        StartCoroutine("profileFadeOut");
    }
    void OnTriggerEnter2D(Collider2D coll)
    {
        //player collisions
        if (isPlayer)
        {
            // Reaching the stopper ends the dash. The stopper moves 20 units further, the range
            // trigger turns off and queued input is dropped. Unless lastHitProcced is set, this
            // counts as a miss with a stagger, a flash and a recovery time from HatManager.
            if (coll.name == "stopper")
            {
                stopper.transform.position =
                new Vector3(transform.position.x, stopper.transform.position.y)
                + side * new Vector3(20, 0);
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                rangeCollider.gameObject.SetActive(false);
                actionQueue.Clear();
                if (!lastHitProcced)
                {
                    GameManager.instance.missed();
                    if (playerState != "dying")
                    {
                        anim.Play("special_stagger");
                        WeaponManager.instance.clearEffects();
                        playerState = "recoveringAfterMiss";
                        duration = Time.time + HatManager.instance.getRecoveryTime();
                        CameraManager.instance.flash(Constants.missedColor, Constants.missedFlashSpeed);
                    }
                }
                else
                {
                    playerState = "standing";
                    lastHitProcced = false;
                }
            }
        }
        if (!isPlayer)
        {
            // An NPC inside the player's Range trigger dies. If it touches the player body outside
            // a dash, it kills the player unless HatManager.blockProc returns true, in which case
            // the NPC dies instead.
            if ((coll.name == "Range") && player.playerState != "dying")
            {
                killed();
            } else if ((coll.name == "Player") && (player.playerState != "running") && (tag != "Dead"))
            {
                if (!HatManager.instance.blockProc())
                {
                    // The screen turns grayscale, the NPC stops, and hit() runs its NPC branch to
                    // set the player dying; the player's animator stays frozen until animHit
                    // re-enables it.
                    CameraManager.instance.toggleGrayscale(true, new Color(0f, 0f, 0f, 0.6f));
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    state = 4;
                    hit();
                    player.anim.enabled = false;
                } else
                {
                    if (tag != "Dead"){

                        killed();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the dash on a kill: a 0.35 s recovery, this NPC's collider off so it cannot trigger
    /// again, the range trigger hidden, death started through gotHit and both bodies stopped. state
    /// is set to 4 after gotHit has reset it to 0, and effectKill later selects the random got-hit
    /// animation in Update.
    /// </summary>
    public void killed(bool effectKill = false)
    {
        randomGotHitString = effectKill; // if regular attack play normal anim, if not play alternative getHitAnim
        player.duration3 = Time.time + 0.35f;
        GetComponent<Collider2D>().enabled = false;
        Destroy(stopper);
        player.rangeCollider.gameObject.SetActive(false);

        gotHit();

        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        player.playerState = "recoveringAfterHit";
        state = 4;
        GameManager.instance.enemyKilled(effectKill);
    }

    /// <summary>
    /// For a player who is not dying, this starts a dash: swing sound, speed 3, a chosen hit
    /// animation, the range trigger on and 100 units per second toward side. Otherwise it is the
    /// NPC's killing attack: the player becomes dying, loses its coroutines, body movement and
    /// collider, and hitSucceeded reports the hit.
    /// </summary>
    public void hit()
    {
        if (isPlayer && (playerState != "dying"))
        {
            AudioManager.instance.playSwingSound();
            anim.speed = 3;
            duration3 = Time.time + 0.4f; // hit recovery period

            hitString = WeaponManager.instance.getHitAnimationString();
            rangeCollider.gameObject.SetActive(true);
            // With the player at x = 50 facing side -1, the stopper moves to x = 30 and keeps its
            // own y.
            stopper.transform.position = new Vector3(transform.position.x, stopper.transform.position.y) + side * new Vector3(20, 0);
            npcAnimationSpeed = 1;
            playerState = "running";
            state = 1;
            GetComponent<Rigidbody2D>().velocity = new Vector2(side, 0) * 100;
        }
        else
        {
            player.playerState = "dying";
            endingNpc = true;

            state = 1;
            player.StopAllCoroutines();
            npcAnimationSpeed = 3;
            anim.Play(WeaponManager.instance.getHitAnimationString());
            StartCoroutine("hitSucceeded", this);
            player.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
            player.GetComponent<Collider2D>().enabled = false;


        }
    }
    /// <summary>
    /// An NPC restarts at walking state and runs die(false), unless the player is already in state
    /// 4. In every other case, including the player itself, queued input is cleared and state
    /// becomes 4.
    /// </summary>
    public void gotHit()
    {
        if (!isPlayer && player.state != 4)
        {
            state = 0;
            npcAnimationSpeed = 1;
            StopAllCoroutines();
            StartCoroutine("die", false);
        }
        else
        {
            actionQueue.Clear();
            anim.speed = 1f;
            state = 4;
        }
    }

    /// <summary>
    /// The NPC branch has no yield, so it runs at once inside StartCoroutine, giving the player
    /// this NPC's side as hitSide.
    /// </summary>
    IEnumerator hitSucceeded(CharacterController enemy)
    {
        if (isPlayer)
        {
            yield return false;
        }
        else
        {
            player.hitSide = side;
            player.gotHit();
        }
    }

    // animation event
    public void animHit()
    {
        state = 2;
        if (isPlayer)
        {
            WeaponManager.instance.hitMoment();
            AudioManager.instance.playHitSound();
            if ((playerState != "standing") && (playerState != "recoveringAfterMiss"))
            {
                if (CharacterController.lastHitNpc != null)
                {
                    lastHitNpc.anim.Play(WeaponManager.instance.getGotHitAnimationString());
                    lastHitNpc.deathTime = Time.time + 99999;
                    CharacterController.lastHitNpc = null;
                }
                anim.speed = 0.1f;
            }
        }
        else
        {
            AudioManager.instance.playEnding();
            AudioManager.instance.playSoundTrack("");
            player.anim.enabled = true;
            HatManager.instance.dropHat();
            WeaponManager.instance.dropWeapon();
            Invoke("gameOver", 3f);
            player.playerState = "dying";
            player.anim.Play(WeaponManager.instance.getGotHitAnimationString());
            StopAllCoroutines();
            StartCoroutine("Shake");

            UIManager.instance.newFloatingText("", 6);
            if (side == -1){
                player.turnRight();
            } else
            {
                player.turnLeft(); 
            }

        }

    }
    public void gameOver()
    {
        GameManager.instance.gameOver();
    }


    //animation event
    public void animHitComplete()
    {
        state = 0;

        if (isPlayer && (playerState != "dying") && (playerState != "recoveringAfterMiss"))
        {
            if (playerState != "running")
            {
                playerState = "standing";
            }
            anim.speed = 1;
            anim.SetBool("Combat", false);

        }
    }


    /// <summary>
    /// Facing is stored both in side and as a 180 degree Y rotation; side also sets dash direction
    /// and stopper placement.
    /// </summary>
    public void turnLeft()
    {
        side = -1;
        transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

    }
    public void turnRight()
    {
        side = 1;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }

    /// <summary>
    /// Set by the player's Awake and read by every instance.
    /// </summary>
    public static CharacterController player;
    /// <summary>
    /// The NPC last killed by a player hit whose got-hit animation is still pending; cleared once
    /// that animation is forced to play.
    /// </summary>
    public static CharacterController lastHitNpc;


    /// <summary>
    /// end is true when the round ends because the player died: deathTime goes far ahead and
    /// lastHitNpc is left alone. The NPC is tagged Dead and leaves its generator's list and count.
    /// All ten renderers then darken to one color, wait out 3 seconds from death, fade to alpha
    /// 0.2, and the object is destroyed.
    /// </summary>
    IEnumerator die(bool end)
    {
        if (!end)
        {
            deathTime = Time.time;
        }
        else
        {
            deathTime = Time.time + 99999;
        }

        tag = "Dead";
        // generator is dereferenced here, so every NPC that can die needs one assigned.
        generator.npcs.Remove(this);
        generator.count--;
        state = -1;
        if (!end)
        {
            lastHitNpc = this;
        }
        double decayTime = 3f + Time.time;
        // Each step closes 15 * deltaTime of the remaining gap, about a quarter per frame at 60
        // fps; the other renderers copy sr1.
        while (sr1.color != new Color(7 / 255f, 13 / 255f, 10 / 255f))
        {
            yield return false;
            sr1.color = Color.Lerp(sr1.color, new Color(7 / 255f, 13 / 255f, 10 / 255f), Time.deltaTime * 15f);
            sr2.color = sr1.color;
            sr3.color = sr1.color;
            sr4.color = sr1.color;
            sr5.color = sr1.color;
            sr6.color = sr1.color;
            sr7.color = sr1.color;
            sr8.color = sr1.color;
            sr9.color = sr1.color;
            sr10.color = sr1.color;

        }
        // decayTime was taken before darkening, so this waits only for what is left of the 3
        // seconds.
        while (decayTime > Time.time)
        {
            yield return false;
        }
        while (sr1.color.a > 0.2f)
        {
            yield return false;
            sr1.color = Color.Lerp(sr1.color, new Color(sr1.color.r, sr1.color.g, sr1.color.b, 0), Time.deltaTime *5f);
            sr2.color = sr1.color;
            sr3.color = sr1.color;
            sr4.color = sr1.color;
            sr5.color = sr1.color;
            sr6.color = sr1.color;
            sr7.color = sr1.color;
            sr8.color = sr1.color;
            sr9.color = sr1.color;
            sr10.color = sr1.color;

        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Shakes the main camera around its starting position for shakeDuration, then restores it;
    /// dividing by timeScale keeps the shake in real time when time is scaled.
    /// </summary>
    IEnumerator Shake()
    {
        float elapsed = 0.0f;

        Vector3 originalCamPos = Camera.main.transform.position;

        while (elapsed < shakeDuration)
        {
            elapsed += Time.deltaTime / Time.timeScale;

            float percentComplete = elapsed / shakeDuration;
            // damper stays 1 for the first 75% and then falls linearly to 0: at 90%, 4 * 0.9 - 3 =
            // 0.6, so damper is 0.4.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            x = Random.value * 2.0f - 1.0f;
            y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;
            Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }
    /// <summary>
    /// Raises border alpha by 2 per second and mirrors it on the picture's material, so a full fade
    /// takes half a second.
    /// </summary>
    IEnumerator profileFadeIn()
    {
        while (profileBorder.color.a < 1f)
        {
            profileBorder.color = new Color(profileBorder.color.r, profileBorder.color.g, profileBorder.color.b, profileBorder.color.a + Time.deltaTime * 2f);
            profilePicture.GetComponent<Renderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, profileBorder.color.a));
            yield return false;
        }
    }
    IEnumerator profileFadeOut()
    {
        while (profileBorder.color.a > 0f)
        {
            profileBorder.color = new Color(profileBorder.color.r, profileBorder.color.g, profileBorder.color.b, profileBorder.color.a - Time.deltaTime * 2f);
            profilePicture.GetComponent<Renderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, profileBorder.color.a));
            yield return false;
        }
        // After fading out, the picture shifts along z by a random amount: with side 1, between
        // -0.11 and -0.06.
        profilePicture.transform.localPosition = profilePicture.transform.localPosition + new Vector3(0f, 0f, Random.Range(-side*0.1100002f, -side * 0.1100002f+0.05f));
    }
}
