// Stand-in for the engine's animation: Animator, its controller and clips, and AnimationCurve.
// Nothing is animated: an Animator keeps the triggers set on it in a history a host can read, a
// controller lists its clips and each clip has a length. A curve is evaluated for real, by Hermite
// interpolation between its keys as in Unity (with tangents equal to the slope it is linear).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Every trigger set on this animator, in order.</summary>
        public readonly List<string> TriggerHistory = new List<string>();

        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }

        public void SetTrigger(string name) => TriggerHistory.Add(name);
    }

    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] clips;

        /// <summary>The host's part: a controller made of these clips.</summary>
        public RuntimeAnimatorController(params AnimationClip[] clips) => this.clips = clips ?? new AnimationClip[0];

        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>The host's part: a clip of this name lasting this many seconds.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>The value at the time; before the first key and after the last the curve holds, and an empty curve is 0.</summary>
        public float Evaluate(float time)
        {
            var keys = m_Curve;
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 1;
            while (keys[i].time < time) i++;
            var a = keys[i - 1];
            var b = keys[i];
            float span = b.time - a.time;
            if (span <= 0f) return b.value;
            float t = (time - a.time) / span, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * span * a.outTangent
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * span * b.inTangent;
        }
    }
}
