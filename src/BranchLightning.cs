/*
 * Builds a branching lightning effect from one main bolt between two points plus three to five
 * shorter side bolts. The side bolts leave the main bolt at sorted random positions along it. All
 * bolts live in one list that the caller advances with UpdateBranch and renders with Draw. Each
 * finished bolt is removed and destroyed, and the list empties once every bolt has finished.
 */
using UnityEngine;
using System.Collections.Generic;

class BranchLightning : MonoBehaviour
{
    private List<GameObject> boltsObj = new List<GameObject>();
    /// <summary>
    /// Becomes true once UpdateBranch has removed every bolt; DemoScript then destroys the branch
    /// object.
    /// </summary>
    public bool IsComplete { get { return boltsObj.Count == 0; } }
    public Vector2 Start { get; private set; }
    public Vector2 End { get; private set; }

    static UnityEngine.Random rand = new UnityEngine.Random();

    public void Initialize(Vector2 start, Vector2 end, GameObject boltPrefab)
    {
        Start = start;
        End = end;

        GameObject bolt = Instantiate(boltPrefab);
        LightningBolt script = bolt.GetComponent<LightningBolt>();
        script.Initialize(5);
        script.ActivateBolt(start, end, Color.white, 1f);
        boltsObj.Add(bolt);

        // Random.Range with int bounds excludes the upper bound, so this yields 3, 4 or 5 side
        // bolts.
        int generations = Random.Range(3, 6);
        Vector2 dir = end - start; //For determining the directions of sub-bolts
        float[] weightings = new float[generations];

        for (int i = 0; i < generations; ++i)
            weightings[i] = Random.value;

        // Sorting puts the side bolts in order along the main bolt, so the alternating sign below
        // sends neighbours to opposite sides.
        System.Array.Sort(weightings);

        for (int i = 0; i < generations; ++i)
        {
            int sign = (i % 2 == 0) ? 1 : -1; //Alternate bolt side
            Vector2 subStart = script.GetPoint(weightings[i]);
            Quaternion boltRot = Quaternion.AngleAxis(30 * sign, new Vector3(0, 0, 1)); //Sub-bolt rotated by 30 degrees
            // A side bolt gets shorter the later it starts: at weighting 0.6 its length is 0.5 to
            // 0.75 of the remaining 40% of dir, rotated 30 degrees about z and moved to subStart.
            Vector2 subEnd = (Vector2)(boltRot * (Random.Range(0.5f, 0.75f) * dir * (1f - weightings[i]))) + subStart;

            bolt = Instantiate(boltPrefab);
            LightningBolt subScript = bolt.GetComponent<LightningBolt>();
            subScript.Initialize(5);
            subScript.ActivateBolt(subStart, subEnd, Color.white, 1f);
            boltsObj.Add(bolt);
        }
    }

    public void UpdateBranch()
    {
        // Iterates backwards so RemoveAt does not skip the following bolt.
        for (int i = boltsObj.Count - 1; i >= 0; --i)
        {
            GameObject bolt = boltsObj[i];
            LightningBolt script = bolt.GetComponent<LightningBolt>();
            script.UpdateBolt();
            if (script.IsComplete)
            {
                boltsObj.RemoveAt(i);
                Destroy(bolt);
            }
        }
    }

    public void Draw()
    {
        foreach (GameObject obj in boltsObj)
            obj.GetComponent<LightningBolt>().Draw();
    }
}
