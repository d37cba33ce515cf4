// Stand-in for the Unity engine's Animator and AnimationCurve: the Animator takes its bool parameters (no
// animation runs); the curve interpolates linearly between its keys.
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity stores the parameter for the Animator's state machine.
        /// </summary>
        public void SetBool(string name, bool value) { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        /// <summary>
        /// Linear between keys here; Unity interpolates using each key's tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var span = keys[i].time - keys[i - 1].time;
                    var t = span <= 0 ? 1 : (time - keys[i - 1].time) / span;
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
