// Stand-in for GoKit's (prime31) GoTweenConfig: the fluent description of a tween (which properties go to which
// values, the easing, what runs on completion). Named properties are found by reflection on the target; position,
// localPosition, scale, localEulerAngles and localRotation act on the target's Transform.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal enum Kind { Member, Position, LocalPosition, Scale, LocalEulerAngles }

    internal sealed class PropertySpec
    {
        public Kind Kind;
        public string Name;
        public object EndValue;
        public bool IsRelative;
    }

    internal readonly List<PropertySpec> Properties = new List<PropertySpec>();
    internal GoEaseType EaseType = GoEaseType.Linear;
    internal Action<GoTween> OnCompleteHandler;

    GoTweenConfig Add(Kind kind, string name, object endValue, bool isRelative)
    {
        Properties.Add(new PropertySpec { Kind = kind, Name = name, EndValue = endValue, IsRelative = isRelative });
        return this;
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(Kind.Member, propertyName, endValue, isRelative); }
    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) { return Add(Kind.Member, propertyName, endValue, isRelative); }
    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) { return Add(Kind.Member, propertyName, endValue, isRelative); }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Add(Kind.Member, propertyName, endValue, isRelative); }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add(Kind.Position, "position", endValue, isRelative); }
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalPosition, "localPosition", endValue, isRelative); }
    public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add(Kind.Scale, "localScale", endValue, isRelative); }
    public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalEulerAngles, "localEulerAngles", endValue, isRelative); }

    /// <summary>Rotation given as Euler angles, tweened like localEulerAngles.</summary>
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalEulerAngles, "localRotation", endValue, isRelative); }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        EaseType = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<GoTween> onComplete)
    {
        OnCompleteHandler = onComplete;
        return this;
    }
}
