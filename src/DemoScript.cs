/*
 * Runs a lightning demo scene around a pool of 100 bolts that are enabled and disabled instead of
 * instantiated. lightningEffect spawns branch effects, reachable through the static instance. Each
 * frame, finished pooled bolts go back to the pool, number keys pick a mode, and then branches, a
 * chain of moving bolts and all active pooled bolts are updated and drawn. Bolts move and appear
 * only through the UpdateBolt and Draw calls made here.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemoScript : MonoBehaviour
{
    public GameObject BoltPrefab;
    public GameObject BranchPrefab;

    //Pooling
    private int maxBolts = 100;
    /// <summary>
    /// A pooled bolt sits in exactly one of these lists; CreatePooledBolt moves it to active and
    /// Update moves it back once complete.
    /// </summary>
    private List<GameObject> activeBoltsObj;
    private List<GameObject> inactiveBoltsObj;

    //For text
    private float scaleText;
    private Vector2 positionText;

    //For lightning/branch example
    Vector2 lightningEnd = new Vector2(100f, 100f);
    /// <summary>
    /// Each new bolt in the moving chain runs 1 unit in +x from the previous bolt's end.
    /// </summary>
    Vector2 lightningVelocity = new Vector2(1f, 0f);
    List<GameObject> movingBolt = new List<GameObject>();

    public Camera lightningCam;
    public static DemoScript instance;
    private List<Vector2> textPoints = new List<Vector2>();
    private Mode currentMode;
    private List<GameObject> branchesObj;
    private int clicks;
    private Vector2 pos1;
    private Vector2 pos2;
    private bool shouldText;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        activeBoltsObj = new List<GameObject>();
        inactiveBoltsObj = new List<GameObject>();
        branchesObj = new List<GameObject>();

        // Every pooled bolt is initialized with 25 and parented under this object before being
        // disabled.
        for (int i = 0; i < maxBolts; ++i)
        {
            GameObject obj = Instantiate(BoltPrefab);
            obj.transform.parent = transform;
            obj.GetComponent<LightningBolt>().Initialize(25);
            obj.SetActive(false);

            inactiveBoltsObj.Add(obj);
        }
        // Fires one branch at startup from the world origin to (1000, 1000).
        lightningEffect(Vector3.zero, new Vector3(1000f, 1000f, 0f));
    }
    public void lightningEffect(Vector3 from, Vector3 to)
    {
        // Shifts both points down 17.43 units, then maps them from the main camera's world space
        // into lightningCam's through screen coordinates.
        Vector2 start = lightningCam.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(from - new Vector3(0, 17.43f, 0)));
        Vector2 end = lightningCam.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(to - new Vector3(0, 17.43f, 0)));

        GameObject branchClone = Instantiate(BranchPrefab);
        BranchLightning script = branchClone.GetComponent<BranchLightning>();
        script.Initialize(start, end, BoltPrefab);
        branchesObj.Add(branchClone);
    }

    // Update is called once per frame
    void Update()
    {
        //Remove completed bolts
        GameObject obj;
        LightningBolt script;
        // Iterates backwards so RemoveAt does not skip an entry; completed bolts deactivate their
        // segments before returning to the pool.
        for (int i = activeBoltsObj.Count - 1; i >= 0; --i)
        {
            obj = activeBoltsObj[i];
            script = obj.GetComponent<LightningBolt>();
            if (script.IsComplete)
            {
                script.DeactivateSegments();
                obj.SetActive(false);

                activeBoltsObj.RemoveAt(i);
                inactiveBoltsObj.Add(obj);
            }
        }

        // Keys 1 to 6 on the top row or keypad choose the mode, and only key 4 turns on
        // shouldText.
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            shouldText = false;
            currentMode = Mode.bolt;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            shouldText = false;
            currentMode = Mode.branch;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            shouldText = false;
            currentMode = Mode.moving;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            shouldText = true;
            currentMode = Mode.text;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            shouldText = false;
            currentMode = Mode.nodes;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            shouldText = false;
            currentMode = Mode.burst;
        }

        // In nodes mode a bolt from pos1 to pos2 is requested every frame, as long as the pool has
        // a free bolt.
        if (currentMode == Mode.nodes)
        {
            CreatePooledBolt(pos1, pos2, Color.white, 1f);
        }
        //Branch
        for (int i = branchesObj.Count - 1; i >= 0; --i)
        {
            // Finished branches are destroyed, the rest update and draw; backwards iteration keeps
            // RemoveAt safe.
            BranchLightning branch = branchesObj[i].GetComponent<BranchLightning>();
            if (branch.IsComplete)
            {
                Destroy(branchesObj[i]);
                branchesObj.RemoveAt(i);
            }
            else
            {
                branch.UpdateBranch();
                branch.Draw();
            }

        }
        
        //Enables bolt spawning at the edge of the screen to traverse to the other side
        for (int i = movingBolt.Count - 1; i >= 0; --i)
        {
            script = movingBolt[i].GetComponent<LightningBolt>();
            if (script.IsComplete)
            {
                Destroy(movingBolt[i]);
                movingBolt.RemoveAt(i);
            }
            else
            {
                script.UpdateBolt();
                script.Draw();
            }
        }

        // Only the newest bolt's end is checked: while it lies within 25 units of lightningCam's
        // position, a new bolt extends the chain.
        if (movingBolt.Count > 0)
        {
            lightningEnd = movingBolt[movingBolt.Count - 1].GetComponent<LightningBolt>().End;

            if (Vector2.Distance(lightningEnd, lightningCam.transform.position) < 25f)
            {
                obj = Instantiate(BoltPrefab);
                script = obj.GetComponent<LightningBolt>();
                script.Initialize(5);
                script.ActivateBolt(lightningEnd, lightningEnd + lightningVelocity, Color.white, 1f);
                movingBolt.Add(obj);

                //We call update / draw here for looping case
                script.UpdateBolt();
                script.Draw();
            }
        }

        //Pseudo random text
        if (shouldText)
        {
            // Each point tries a bolt with a 1 in 75 chance per frame, since int Random.Range(0,
            // 75) returns 0 to 74.
            foreach (Vector2 v in textPoints)
            {
                //Small probability that this point will be joined to generate a bolt (to reduce potential max active bolts)
                if (Random.Range(0, 75) != 0)
                    continue;

                Vector2 better = Vector2.zero;
                float minDist = float.MaxValue;

                // Samples 50 random points and keeps the nearest one more than 3 units away
                // (squared distance above 9).
                for (int i = 0; i < 50; ++i)
                {
                    Vector2 val = textPoints[Random.Range(0, textPoints.Count)];
                    float dist = DistanceSquared(v, val);
                    if (dist < minDist && dist > 9f)
                    {
                        minDist = dist;
                        better = val;
                    }
                }

                // Bolts join only partners between 3 and 25 units apart, then are scaled and
                // offset into place with a random opaque color.
                if (minDist < 625f && minDist > 9f)
                    CreatePooledBolt(v * scaleText + positionText, better * scaleText + positionText, new Color(Random.value, Random.value, Random.value, 1f), 1f);
            }
        }

        //Update / draw bolts
        for (int i = 0; i < activeBoltsObj.Count; ++i)
        {
            activeBoltsObj[i].GetComponent<LightningBolt>().UpdateBolt();
            activeBoltsObj[i].GetComponent<LightningBolt>().Draw();
        }
    }

    /// <summary>
    /// Skips the square root; the thresholds 9 and 625 match distances 3 and 25.
    /// </summary>
    public float DistanceSquared(Vector2 a, Vector2 b)
    {
        return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y);
    }

    /// <summary>
    /// Takes the last inactive bolt so removal is from the list's end; when the pool is empty, the
    /// request is dropped without error.
    /// </summary>
    void CreatePooledBolt(Vector2 source, Vector2 dest, Color color, float thickness)
    {
        if (inactiveBoltsObj.Count > 0)
        {
            GameObject obj = inactiveBoltsObj[inactiveBoltsObj.Count - 1];
            obj.SetActive(true);

            activeBoltsObj.Add(obj);
            inactiveBoltsObj.RemoveAt(inactiveBoltsObj.Count - 1);

            LightningBolt script = obj.GetComponent<LightningBolt>();
            script.ActivateBolt(source, dest, color, thickness);
        }
    }

    /// <summary>
    /// Stored as a byte; the order matches number keys 1 to 6.
    /// </summary>
    enum Mode : byte
    {
        bolt,
        branch,
        moving,
        text,
        nodes,
        burst
    }
}
