// Stand-in for GoKit's (prime31) Go and GoTween: Go.to starts a tween that the PlayerLoop advances each frame by
// Time.deltaTime; after its duration the properties hold their end values and onComplete runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Go
{
    static readonly List<GoTween> tweens = new List<GoTween>();

    sealed class Driver : PlayerLoop.ISystem
    {
        public void Update()
        {
            foreach (var tween in tweens.ToArray()) tween.Advance(Time.deltaTime);
            tweens.RemoveAll(t => t.isComplete);
        }

        public void Reset() { tweens.Clear(); }
    }

    static Go() { PlayerLoop.AddSystem(new Driver()); }

    /// <summary>Tweens the target's properties named in config to their end values over duration seconds.</summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (target == null) throw new ArgumentNullException(nameof(target), "Go.to needs a target");
        var tween = new GoTween(target, duration, config ?? new GoTweenConfig());
        tweens.Add(tween);
        return tween;
    }
}

public sealed class GoTween
{
    sealed class Binding
    {
        public Func<object> Get;
        public Action<object> Set;
        public object Start;
        public object End;
    }

    readonly GoTweenConfig config;
    readonly List<Binding> bindings = new List<Binding>();
    float elapsed;
    bool prepared;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
    }

    public object target { get; }
    public float duration { get; }

    /// <summary>True once the tween has finished or was destroyed.</summary>
    public bool isComplete { get; private set; }

    /// <summary>Jumps to the end values and runs onComplete now.</summary>
    public void complete()
    {
        if (isComplete) return;
        Apply(1f);
        Finish();
    }

    /// <summary>Stops the tween where it is; onComplete does not run.</summary>
    public void destroy() { isComplete = true; }

    internal void Advance(float deltaTime)
    {
        if (isComplete) return;
        elapsed += deltaTime;
        var t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
        Apply(t);
        if (t >= 1f) Finish();
    }

    void Finish()
    {
        isComplete = true;
        if (config.OnCompleteHandler == null) return;
        // A throwing handler is only logged here, so the tween still ends complete and the other
        // tweens keep advancing; GoKit calls onComplete without a catch, so the exception leaves
        // its update.
        try { config.OnCompleteHandler(this); }
        catch (Exception e) { Debug.LogException(e); }
    }

    bool TargetGone => target is UnityEngine.Object o && o == null;

    void Apply(float t)
    {
        if (TargetGone) return;
        if (!prepared) Prepare();
        var f = t >= 1f ? (config.EaseType == GoEaseType.Punch ? 0f : 1f) : GoEasing.Apply(config.EaseType, t);
        foreach (var b in bindings) b.Set(Interpolate(b.Start, b.End, f));
    }

    void Prepare()
    {
        prepared = true;
        foreach (var spec in config.Properties)
        {
            var binding = Bind(spec);
            if (binding == null)
            {
                Debug.LogError("GoKit: " + target.GetType().Name + " has no property '" + spec.Name + "' to tween");
                continue;
            }
            binding.Start = binding.Get();
            binding.End = spec.IsRelative ? Add(binding.Start, spec.EndValue) : spec.EndValue;
            if (spec.Kind == GoTweenConfig.Kind.LocalEulerAngles) binding.Start = NearestAngles((Vector3)binding.Start, (Vector3)binding.End);
            bindings.Add(binding);
        }
    }

    Binding Bind(GoTweenConfig.PropertySpec spec)
    {
        if (spec.Kind == GoTweenConfig.Kind.Member) return BindMember(spec.Name, spec.EndValue.GetType());
        var tr = target as Transform ?? (target as Component)?.transform ?? (target as GameObject)?.transform;
        if (tr == null) return null;
        switch (spec.Kind)
        {
            case GoTweenConfig.Kind.Position: return new Binding { Get = () => tr.position, Set = v => tr.position = (Vector3)v };
            case GoTweenConfig.Kind.LocalPosition: return new Binding { Get = () => tr.localPosition, Set = v => tr.localPosition = (Vector3)v };
            case GoTweenConfig.Kind.Scale: return new Binding { Get = () => tr.localScale, Set = v => tr.localScale = (Vector3)v };
            default: return new Binding { Get = () => tr.localEulerAngles, Set = v => tr.localEulerAngles = (Vector3)v };
        }
    }

    Binding BindMember(string name, Type valueType)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var property = type.GetProperty(name, flags | BindingFlags.DeclaredOnly);
            if (property != null && property.PropertyType == valueType && property.CanRead && property.CanWrite)
            {
                return new Binding { Get = () => property.GetValue(target), Set = v => property.SetValue(target, v) };
            }
            var field = type.GetField(name, flags | BindingFlags.DeclaredOnly);
            if (field != null && field.FieldType == valueType)
            {
                return new Binding { Get = () => field.GetValue(target), Set = v => field.SetValue(target, v) };
            }
        }
        return null;
    }

    static object Add(object a, object b)
    {
        switch (a)
        {
            case float f: return f + (float)b;
            case Vector2 v2: return v2 + (Vector2)b;
            case Vector3 v3: return v3 + (Vector3)b;
            case Color c: var d = (Color)b; return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
            default: return b;
        }
    }

    /// <summary>Linear interpolation that, unlike Lerp, may overshoot (bounce and punch curves leave 0..1).</summary>
    static object Interpolate(object a, object b, float f)
    {
        switch (a)
        {
            case float x: return x + ((float)b - x) * f;
            case Vector2 v2: return v2 + ((Vector2)b - v2) * f;
            case Vector3 v3: return v3 + ((Vector3)b - v3) * f;
            case Color c:
                var e = (Color)b;
                return new Color(c.r + (e.r - c.r) * f, c.g + (e.g - c.g) * f, c.b + (e.b - c.b) * f, c.a + (e.a - c.a) * f);
            default: return f >= 1f ? b : a;
        }
    }

    static Vector3 NearestAngles(Vector3 start, Vector3 end)
    {
        return new Vector3(end.x + Wrap(start.x - end.x), end.y + Wrap(start.y - end.y), end.z + Wrap(start.z - end.z));
    }

    static float Wrap(float degrees)
    {
        degrees %= 360f;
        if (degrees > 180f) degrees -= 360f;
        if (degrees < -180f) degrees += 360f;
        return degrees;
    }
}
