// Stands in for UnityEngine.Animator and AnimationCurve: a trigger moves the Animator to the state of that name,
// whose normalizedTime reaches 1 after its length (EngineHost.AnimatorState; default 1 s of scaled time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int shortNameHash { get { return Animator.StringToHash(name); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + name); } }

        public bool IsName(string name) { return name == this.name || name == "Base Layer." + this.name; }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get { return 0f; } }
        public bool IsName(string name) { return false; }
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] string state = "";
        [NonSerialized] float stateStart;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Uses string.GetHashCode, so hashes differ from Unity's and, on .NET Core, can differ
        /// from one run to the next; null gives 0.
        /// </summary>
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        static float Length(string s) { return EngineHost.animatorStates.TryGetValue(s, out var e) ? e.length : 1f; }

        void Advance()
        {
            while (EngineHost.animatorStates.TryGetValue(state, out var e) && e.next != null && Time.time - stateStart >= e.length)
            {
                stateStart += e.length;
                state = e.next;
            }
        }

        public void Play(string stateName) { state = stateName; stateStart = Time.time; }
        public void SetTrigger(string name) { Play(name); }
        /// <summary>
        /// Does nothing here, unlike Unity, where it clears a trigger that is still set.
        /// </summary>
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        /// <summary>
        /// The layer index is ignored, so every layer reports the one current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            float length = Length(state);
            return new AnimatorStateInfo { name = state, length = length, normalizedTime = length > 0f ? (Time.time - stateStart) * speed / length : 1f };
        }

        /// <summary>
        /// Always reports no transition here: normalizedTime is 0 and IsName is false for every
        /// name.
        /// </summary>
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public sealed class AnimationCurve
    {
        /// <summary>
        /// A plain field here, so changing an element changes the curve, unlike Unity, whose keys
        /// getter returns a copy.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float s = t1 == t0 ? 0f : (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
        }

        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1)
        {
            return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        }

        // cubic Hermite between the surrounding keys; clamped outside them
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
