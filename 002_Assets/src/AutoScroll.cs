/*
 * Scrolls a ScrollRect once from its top-right end to its bottom-left end after StartScrolling.
 * Calling OnMove or disabling the component stops it early.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a scroll rect automatically.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class AutoScroll : zfMonoBehaviourSingleton<AutoScroll>
{
    public float CycleTime;

    private float timeCycled = 0;

    private ScrollRect scrollRect;

    private bool cycle;

    /// <summary>
    /// Starts scrolling.
    /// </summary>
    public void StartScrolling()
    {
        this.scrollRect = GetComponent<ScrollRect>();
        this.cycle = true;
        this.timeCycled = 0f;
        this.scrollRect.normalizedPosition = new Vector2(1, 1f);
    }

    private void OnDisable()
    {
        this.cycle = false;
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    private void Update()
    {
        if (this.cycle)
        {
            // Time advances at half speed, so a full pass takes twice CycleTime in seconds. With
            // CycleTime 5, after 4 real seconds timeCycled is 2 and the position is 1 - 2/5 = 0.6
            // on both axes.
            this.timeCycled += Time.deltaTime / 2f;

            if (this.timeCycled > this.CycleTime)
            {
                this.cycle = false;
            }

            this.scrollRect.normalizedPosition = new Vector2(1 - (this.timeCycled / this.CycleTime), 1 - (this.timeCycled / this.CycleTime));
        }
    }

    /// <summary>
    /// Called when [move].
    /// </summary>
    public void OnMove()
    {
        this.cycle = false;
    }
}
