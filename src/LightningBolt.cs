using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A jagged bolt drawn as a chain of line segments that fades out; it is complete once its alpha
/// reaches zero. Initialize makes the segments once, so a pooled bolt can be activated again.
/// </summary>
public class LightningBolt : MonoBehaviour
{
    public float FadeOutRate = 2f;

    private List<LineRenderer> segments = new List<LineRenderer>();
    private List<Vector2> points = new List<Vector2>();
    private Color color;
    private float alpha;

    public Vector2 Start { get; private set; }
    public Vector2 End { get; private set; }
    public bool IsComplete { get { return alpha <= 0f; } }

    public void Initialize(int maxSegments)
    {
        for (int i = 0; i < maxSegments; ++i)
        {
            GameObject segment = new GameObject("Segment");
            segment.transform.parent = transform;
            LineRenderer line = segment.AddComponent<LineRenderer>();
            line.positionCount = 2;
            line.enabled = false;
            segments.Add(line);
        }
    }

    public void ActivateBolt(Vector2 source, Vector2 dest, Color color, float thickness)
    {
        Start = source;
        End = dest;
        this.color = color;
        alpha = 1f;

        // Points sit at sorted random fractions of the way and sway sideways, each at most a
        // little further from its neighbour's offset; both ends stay on source and dest.
        Vector2 along = dest - source;
        Vector2 normal = new Vector2(-along.y, along.x).normalized;
        float sway = along.magnitude / 12f;
        float[] fractions = new float[segments.Count - 1];
        for (int i = 0; i < fractions.Length; ++i)
        {
            fractions[i] = Random.value;
        }
        System.Array.Sort(fractions);

        points.Clear();
        points.Add(source);
        float offset = 0f;
        for (int i = 0; i < fractions.Length; ++i)
        {
            offset = Mathf.Clamp(offset + Random.Range(-sway, sway) / 2f, -sway, sway);
            // Narrows the sway near the end so the bolt meets dest.
            points.Add(source + along * fractions[i] + normal * offset * (1f - fractions[i]));
        }
        points.Add(dest);

        for (int i = 0; i < segments.Count; ++i)
        {
            segments[i].SetPosition(0, points[i]);
            segments[i].SetPosition(1, points[i + 1]);
            segments[i].startWidth = thickness;
            segments[i].endWidth = thickness;
            segments[i].enabled = true;
        }
    }

    public void UpdateBolt()
    {
        alpha -= Time.deltaTime * FadeOutRate;
    }

    public void Draw()
    {
        Color faded = new Color(color.r, color.g, color.b, Mathf.Max(alpha, 0f));
        foreach (LineRenderer segment in segments)
        {
            segment.startColor = faded;
            segment.endColor = faded;
            segment.enabled = !IsComplete;
        }
    }

    public void DeactivateSegments()
    {
        foreach (LineRenderer segment in segments)
        {
            segment.enabled = false;
        }
    }

    /// <summary>
    /// The point at this fraction of the way along the jagged line, 0 at Start and 1 at End.
    /// </summary>
    public Vector2 GetPoint(float position)
    {
        float scaled = Mathf.Clamp01(position) * (points.Count - 1);
        int index = Mathf.Min((int)scaled, points.Count - 2);
        return Vector2.Lerp(points[index], points[index + 1], scaled - index);
    }
}
