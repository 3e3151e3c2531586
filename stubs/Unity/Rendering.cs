// Stand-in for part of the Unity engine API (UnityEngine): renderers, sprites, sound and text assets as plain
// data holders; nothing is drawn or heard.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>
        /// Does nothing here, so the color is lost; Unity stores the color on the material.
        /// </summary>
        public void SetColor(string property, Color value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingOrder;
    }

    public class Sprite : Object
    {
        public Bounds bounds;

        // host: a blank placeholder sprite of the given size in world units.
        public Sprite(float width, float height)
        {
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) positionCount = index + 1;
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        bool playing;

        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// Here isPlaying stays true until Stop is called; in Unity it turns false when a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text; }

        public string text { get { return content; } }
    }
}
