using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named transitions of a UI object ("Enter", "Exit", "Hide", ...). A transition tweens the
/// object's RectTransform (anchored position, scale) and CanvasGroup (alpha) with GoKit, may
/// activate the object as it starts and deactivate it as it ends, and then calls back. A new
/// transition stops the running one where it is; the stopped one's callback still runs, so no
/// caller waits forever. Names the inspector does not list fall back to a fade in ("Enter",
/// "Show") or a fade out ("Exit", "Hide").
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class zfUGUITweener : MonoBehaviour
{
    [Serializable]
    public class Transition
    {
        public string Name;

        [Tooltip("Seconds; 0 takes ParameterHolder.GUIMovementDuration.")]
        public float Duration;
        public float Delay;
        public GoEaseType EaseType = GoEaseType.SineOut;

        [Header("RectTransform")]
        public bool Move;
        public Vector2 AnchoredPosition;
        public bool Rescale;
        public Vector3 Scale = Vector3.one;

        [Header("CanvasGroup")]
        public bool Fade = true;
        public float Alpha = 1f;
        [Tooltip("Whether the object takes clicks at the end; a transition without clicks stops taking them at its start.")]
        public bool Interactable = true;

        [Header("Activation")]
        public bool ActivateOnStart;
        public bool DeactivateOnEnd;
    }

    [Header("Transitions by name")]
    public List<Transition> Transitions = new List<Transition>();

    private readonly List<GoTween> running = new List<GoTween>();
    private CanvasGroup canvasGroup;
    private Run pendingStart;
    private Action pendingComplete;
    private int transitionId;
    private int partsLeft;

    private CanvasGroup Group
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
    }

    public void StartTransition(string transitionName)
    {
        StartTransition(transitionName, null);
    }

    public void StartTransition(string transitionName, Action onComplete)
    {
        Interrupt();

        var transition = Find(transitionName);
        if (transition == null)
        {
            Debug.LogWarning("zfUGUITweener on " + name + " has no transition '" + transitionName + "'");
            if (onComplete != null)
                onComplete();
            return;
        }

        int id = transitionId;
        pendingComplete = onComplete;

        if (transition.ActivateOnStart && !gameObject.activeSelf)
            gameObject.SetActive(true);
        // A hiding object stops taking clicks at once, not only when it has faded out.
        if (!transition.Interactable)
            SetInteractable(false);

        if (transition.Delay > 0f)
            pendingStart = Run.After(transition.Delay, () => Play(transition, id));
        else
            Play(transition, id);
    }

    private void Play(Transition transition, int id)
    {
        if (id != transitionId)
            return;
        pendingStart = null;

        float duration = transition.Duration > 0f ? transition.Duration : DefaultDuration();
        var rect = GetComponent<RectTransform>();
        bool moves = (transition.Move || transition.Rescale) && rect != null;

        partsLeft = (moves ? 1 : 0) + (transition.Fade ? 1 : 0);
        if (partsLeft == 0)
        {
            Finish(transition, id);
            return;
        }

        if (moves)
        {
            var config = new GoTweenConfig().setEaseType(transition.EaseType);
            if (transition.Move)
                config.vector2Prop("anchoredPosition", transition.AnchoredPosition);
            if (transition.Rescale)
                config.scale(transition.Scale);
            running.Add(Go.to(rect, duration, config.onComplete(tween => PartDone(transition, id))));
        }

        if (transition.Fade)
        {
            running.Add(Go.to(Group, duration, new GoTweenConfig()
                .floatProp("alpha", transition.Alpha)
                .setEaseType(transition.EaseType)
                .onComplete(tween => PartDone(transition, id))));
        }
    }

    private void PartDone(Transition transition, int id)
    {
        if (id != transitionId)
            return;
        partsLeft--;
        if (partsLeft <= 0)
            Finish(transition, id);
    }

    private void Finish(Transition transition, int id)
    {
        if (id != transitionId)
            return;
        running.Clear();

        if (transition.Interactable)
            SetInteractable(true);
        if (transition.DeactivateOnEnd)
            gameObject.SetActive(false);

        var callback = pendingComplete;
        pendingComplete = null;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Stops the running transition where it is and runs its callback. A transition that callback
    /// starts on this object is stopped the same way, since the one being started replaces it.
    /// </summary>
    private void Interrupt()
    {
        while (true)
        {
            transitionId++;
            if (pendingStart != null)
            {
                pendingStart.Abort();
                pendingStart = null;
            }
            foreach (var tween in running)
                tween.destroy();
            running.Clear();

            var interrupted = pendingComplete;
            pendingComplete = null;
            if (interrupted == null)
                return;

            int id = transitionId;
            interrupted();
            if (id == transitionId)
                return;
        }
    }

    private Transition Find(string transitionName)
    {
        var transition = Transitions == null ? null : Transitions.Find(t => t.Name == transitionName);
        return transition ?? BuiltIn(transitionName);
    }

    private static Transition BuiltIn(string transitionName)
    {
        switch (transitionName)
        {
            case "Enter":
            case "Show":
                return new Transition { Name = transitionName, Fade = true, Alpha = 1f, Interactable = true, ActivateOnStart = true };
            case "Exit":
            case "Hide":
                return new Transition { Name = transitionName, Fade = true, Alpha = 0f, Interactable = false };
        }
        return null;
    }

    private void SetInteractable(bool interactable)
    {
        Group.interactable = interactable;
        Group.blocksRaycasts = interactable;
    }

    private static float DefaultDuration()
    {
        var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
        return parameters != null ? parameters.GUIMovementDuration : 0f;
    }
}
