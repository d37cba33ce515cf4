/*
 * Shows queued notification messages one at a time, each with an optional click callback.
 * NewNotification enqueues an entry and activates the object so Update runs. Once nothing is shown
 * or entering, Update dequeues the next entry and plays the Enter transition. After that finishes
 * it counts StayTime, then plays Exit. The shown, showing and hiding flags keep a second entry
 * from starting while one is on screen or mid-transition.
 */
using Promises;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationsManager : zfMonoBehaviourSingleton<NotificationsManager>
{
    public Text NotificationText;
    public zfUGUITweener Tweener;
    public float StayTime;

    private bool shown, hiding, showing;
    private float staycounter;
    /// <summary>
    /// Pairs of message text and click callback; the callback may be null.
    /// </summary>
    Queue<KeyValuePair<string, Action>> notificationQueue = new Queue<KeyValuePair<string, Action>>();
    private Action onclickAction;

    public void NewNotification(string content, Action onclick)
    {
        notificationQueue.Enqueue(new KeyValuePair<string, Action>(content, onclick));
        gameObject.SetActive(true);
    }

    public void Clicked() //called by UI
    {
        if (onclickAction != null)
            onclickAction();

        HideObject();
    }

    void Update()
    {
        if (shown)
        {
            staycounter += Time.deltaTime;
            if (staycounter >= StayTime && !hiding)
            {
                hiding = true;
                HideObject().Done(() =>
                    {
                        hiding = false;
                        shown = false;
                    });
            }
        }
        else if (notificationQueue.Count != 0 && !showing)
        {
            showing = true;
            var next = notificationQueue.Dequeue();
            onclickAction = next.Value;
            NotificationText.text = next.Key;
            ShowObject().Done(() =>
                {
                    shown = true;
                    showing = false;
                });
        }
    }

    Promise ShowObject()
    {
        var def = new Deferred();

        Tweener.StartTransition("Enter", () =>
            {
                // The stay timer restarts only once the Enter transition has finished.
                staycounter = 0;
                def.Resolve();
            });

        return def.Promise();
    }

    Promise HideObject()
    {
        var def = new Deferred();

        Tweener.StartTransition("Exit", () =>
            {
                // The object stays active while entries remain, so Update can show the next one
                // after this Exit.
                if (notificationQueue.Count == 0)
                    gameObject.SetActive(false);
                def.Resolve();
            });

        return def.Promise();
    }
}
