// Stand-in for the Unity engine (UnityEngine): Animator parameters, AnimationCurve, ParticleSystem modules and AudioSource; they hold values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        Dictionary<string, object> _params;
        Dictionary<int, float> _times;

        Dictionary<string, object> P => _params ??= new Dictionary<string, object>();
        T Get<T>(string name) => P.TryGetValue(name, out var v) && v is T t ? t : default;
        /// <summary>
        /// Any name is accepted and stored, and a name never set reads as the type's default;
        /// Unity's Animator warns about a parameter its controller does not define.
        /// </summary>
        public void SetFloat(string name, float value) => P[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetBool(string name, bool value) => P[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        /// <summary>
        /// The trigger stays true until set again, since nothing here consumes it as a transition
        /// in Unity would.
        /// </summary>
        public void SetTrigger(string name) => P[name] = true;

        internal void SetTime(int layer, float normalizedTime) => (_times ??= new Dictionary<int, float>())[layer] = normalizedTime;
        /// <summary>
        /// The normalized time comes only from SetTime, because nothing plays or advances it here.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { normalizedTime = _times != null && _times.TryGetValue(layerIndex, out var t) ? t : 0f };
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField] Keyframe[] _keys;
        public AnimationCurve(params Keyframe[] keys) { _keys = (Keyframe[])keys.Clone(); }
        public Keyframe[] keys { get => (Keyframe[])_keys.Clone(); set => _keys = (Keyframe[])value.Clone(); }

        public int MoveKey(int index, Keyframe key)
        {
            var list = new List<Keyframe>(_keys);
            list.RemoveAt(index);
            int i = list.FindIndex(k => k.time > key.time);
            if (i < 0) i = list.Count;
            list.Insert(i, key);
            _keys = list.ToArray();
            return i;
        }

        // Hermite between the keys, clamped outside them.
        public float Evaluate(float time)
        {
            var k = _keys;
            if (k.Length == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time > k[i].time) continue;
                Keyframe a = k[i - 1], b = k[i];
                float d = b.time - a.time, s = (time - a.time) / d, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent
                    + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * d * b.inTangent;
            }
            return k[k.Length - 1].value;
        }
    }

    public partial class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient _startColor = Color.white;
        [SerializeField] MinMaxCurve _velocityY;

        public MainModule main => new MainModule { _s = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { _s = this };

        public struct MainModule
        {
            internal ParticleSystem _s;
            public MinMaxGradient startColor { get => _s._startColor; set => _s._startColor = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem _s;
            public MinMaxCurve y { get => _s._velocityY; set => _s._velocityY = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float curveMultiplier;
            public AnimationCurve curve;
            public MinMaxCurve(float multiplier, AnimationCurve curve) { curveMultiplier = multiplier; this.curve = curve; }
        }
    }

    public partial class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only flips the flag, so isPlaying stays true until Stop; in Unity it drops once the clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
