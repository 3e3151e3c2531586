// Stand-in for part of the Unity engine API (UnityEngine): the Animator, driven by states the host describes
// (length, timed events and field sets, bool transitions) instead of animation clips.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimState
    {
        internal class Item
        {
            public float time;
            public string method;
            public object arg;
            public string field;
            public object value;
        }

        public readonly float length;
        public readonly bool loop;
        internal readonly List<Item> items = new List<Item>();

        public AnimState(string name, float length, bool loop = false)
        {
            this.length = length;
            this.loop = loop;
        }

        // host: at `time` seconds into the state, send `method` to the animator's object (like SendMessage).
        public AnimState Event(float time, string method, object arg = null)
        {
            Add(new Item { time = time, method = method, arg = arg });
            return this;
        }

        // host: at `time` seconds into the state, set the field or property `field` on the object's components.
        public AnimState Set(float time, string field, object value)
        {
            Add(new Item { time = time, field = field, value = value });
            return this;
        }

        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].time > item.time) i--;
            items.Insert(i, item);
        }
    }

    public class AnimatorController
    {
        public bool unscaledTime;
        readonly Dictionary<string, AnimState> states = new Dictionary<string, AnimState>();
        readonly List<(string param, bool value, string state)> boolTransitions = new List<(string, bool, string)>();

        public AnimState State(string name, float length, bool loop = false)
        {
            var s = new AnimState(name, length, loop);
            states[name] = s;
            return s;
        }

        public AnimatorController OnBool(string param, bool value, string state)
        {
            boolTransitions.Add((param, value, state));
            return this;
        }

        internal AnimState Find(string name)
        {
            AnimState s;
            return name != null && states.TryGetValue(name, out s) ? s : null;
        }

        internal string BoolTarget(string param, bool value)
        {
            foreach (var t in boolTransitions)
                if (t.param == param && t.value == value) return t.state;
            return null;
        }
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        public string currentState;
        public float stateTime;
        public float speed = 1f;

        bool played;        // Play ran at least once
        bool fresh;         // items at exactly stateTime fire on the next update (just after Play)
        int playSerial;     // changes on every Play, so an event that plays another state stops the old one
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        // Without a time, as in Unity, a state that is already playing goes on instead of restarting.
        public void Play(string state) { Play(state, -1, float.NegativeInfinity); }

        /// <summary>
        /// The layer argument is ignored in this stub; Unity uses it to choose the layer, and -1
        /// there means the first state with the given name.
        /// </summary>
        public void Play(string state, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (played && state == currentState) return;
                normalizedTime = 0f;
            }
            played = true;
            fresh = true;
            playSerial++;
            currentState = state;
            AnimState s = controller != null ? controller.Find(state) : null;
            stateTime = s != null ? normalizedTime * s.length : 0f;
        }

        /// <summary>
        /// This stub ignores transitionDuration and switches straight to the state through Play,
        /// while Unity blends from the current state over that duration.
        /// </summary>
        public void CrossFade(string state, float transitionDuration) { Play(state); }

        /// <summary>
        /// This stub changes state at once, inside SetBool, through the host's OnBool list; in
        /// Unity a parameter change takes effect only when the animator next checks its transitions
        /// during its update.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            string target = controller != null ? controller.BoolTarget(name, value) : null;
            if (target != null && target != currentState) Play(target);
        }

        /// <summary>
        /// Float and int parameters are only stored here and never change the state, unlike Unity,
        /// where transition conditions can read them.
        /// </summary>
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        // host: the engine's frame loop calls this once per frame, after coroutines.
        public static void UpdateAll()
        {
            foreach (Animator a in Engine.Live<Animator>())
                if (a != null && a.enabled) a.Tick();
        }

        void Tick()
        {
            if (currentState == null) return;
            float dt = (controller != null && controller.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            if (dt <= 0f) return;
            AnimState s = controller != null ? controller.Find(currentState) : null;
            if (s == null)
            {
                stateTime += dt;
                return;
            }
            int serial = playSerial;
            bool inclusive = fresh;
            fresh = false;
            float from = stateTime, to = stateTime + dt;
            while (true)
            {
                bool end = to >= s.length;
                float upTo = end ? s.length : to;
                stateTime = upTo;
                if (!Fire(s, from, upTo, inclusive, serial)) return;
                if (!end) return;
                if (s.loop && s.length > 0f)
                {
                    to -= s.length;
                    from = 0f;
                    inclusive = true;
                    continue;
                }
                return;
            }
        }

        // Fires the items with from < time <= to (from <= time when inclusive); false when an item played a state.
        bool Fire(AnimState s, float from, float to, bool inclusive, int serial)
        {
            foreach (AnimState.Item it in s.items.ToArray())
            {
                if (it.time > to) break;
                if (it.time < from || (it.time == from && !inclusive)) continue;
                if (it.method != null) Engine.Message(this, it.method, it.arg);
                else SetMember(it.field, it.value);
                if (serial != playSerial || this == null) return false;
            }
            return true;
        }

        void SetMember(string member, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(member, flags);
                    if (f != null)
                    {
                        f.SetValue(c, ConvertTo(value, f.FieldType));
                        break;
                    }
                    PropertyInfo p = t.GetProperty(member, flags);
                    if (p != null && p.CanWrite)
                    {
                        p.SetValue(c, ConvertTo(value, p.PropertyType));
                        break;
                    }
                }
            }
        }

        static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, type);
        }
    }
}
