// Stand-in for part of the Unity engine API (UnityEngine.UI, UnityEngine.Events, UnityEngine.CanvasGroup): UI components as
// data holders, button click listeners, and a scroll view whose content the host drags.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // Serializable with its listeners, so Instantiate copies them and re-points listeners on copied objects
    // (as Unity does with the calls wired in the editor).
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (Action call in listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T>
    {
        [SerializeField] List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) { listeners.Add(call); }

        public void Invoke(T arg)
        {
            foreach (Action<T> call in listeners.ToArray()) call(arg);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class ScrollRect : Behaviour
    {
        public Transform content;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
        bool recorded;
        Vector3 lastPosition;

        // host: a horizontal drag of the content by dx world units.
        public void Drag(float dx)
        {
            if (content != null) content.position += new Vector3(dx, 0f, 0f);
        }

        // host: the engine's frame loop calls this once per frame; raises onValueChanged when the content moved.
        public static void UpdateAll()
        {
            foreach (ScrollRect s in Engine.Live<ScrollRect>())
            {
                if (s == null || !s.enabled || s.content == null) continue;
                Vector3 p = s.content.position;
                bool moved = s.recorded && (p.x != s.lastPosition.x || p.y != s.lastPosition.y);
                s.recorded = true;
                s.lastPosition = p;
                if (moved) s.onValueChanged.Invoke(new Vector2(p.x, p.y));
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
