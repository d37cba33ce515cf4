using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named screen transitions ("ToLoadingScreen", "MenuStart", "EnterSmallProfile" ...)
/// one after another. Each named transition starts the transitions of several tweeners (each
/// after its own delay) and is over when all of them are; one asked for meanwhile waits in the
/// queue, and a transition's callback runs when it is over, before the next one starts. A name
/// the inspector does not list is over at once. Sits on the main canvas, whose Canvas,
/// EventSystem and GraphicRaycaster the drag code reaches through this singleton.
/// </summary>
public class zfTransitionQueueManager : zfMonoBehaviourSingleton<zfTransitionQueueManager>
{
    [Serializable]
    public class Step
    {
        public zfUGUITweener Tweener;
        public string Transition = "Enter";
        public float Delay;
    }

    [Serializable]
    public class QueuedTransition
    {
        public string Name;
        public Step[] Steps;
    }

    [Header("Named transitions")]
    public QueuedTransition[] Transitions;

    private readonly Queue<KeyValuePair<string, Action>> waiting = new Queue<KeyValuePair<string, Action>>();
    private bool playing;

    public void Play(string transitionName)
    {
        Play(transitionName, null);
    }

    public void Play(string transitionName, Action onComplete)
    {
        waiting.Enqueue(new KeyValuePair<string, Action>(transitionName, onComplete));
        if (!playing)
            PlayNext();
    }

    private void PlayNext()
    {
        if (waiting.Count == 0)
            return;

        var next = waiting.Dequeue();
        playing = true;

        var transition = Find(next.Key);
        if (transition == null)
            Debug.LogWarning("zfTransitionQueueManager has no transition '" + next.Key + "'");
        var steps = transition != null && transition.Steps != null ? transition.Steps : new Step[0];

        int stepsLeft = steps.Length;
        if (stepsLeft == 0)
        {
            Finished(next.Value);
            return;
        }

        Action stepDone = () =>
        {
            stepsLeft--;
            if (stepsLeft == 0)
                Finished(next.Value);
        };

        foreach (var step in steps)
        {
            var current = step;
            Action start = () =>
            {
                if (current.Tweener != null)
                    current.Tweener.StartTransition(current.Transition, stepDone);
                else
                    stepDone();
            };
            if (current.Delay > 0f)
                Run.After(current.Delay, start);
            else
                start();
        }
    }

    private void Finished(Action onComplete)
    {
        playing = false;
        if (onComplete != null)
        {
            try
            {
                onComplete();
            }
            catch (Exception e)
            {
                // The queue goes on, so one failing callback does not stop every later transition.
                Debug.LogException(e);
            }
        }
        // The callback may have queued and started the next transition itself.
        if (!playing)
            PlayNext();
    }

    private QueuedTransition Find(string transitionName)
    {
        if (Transitions == null)
            return null;
        return Array.Find(Transitions, t => t.Name == transitionName);
    }
}
