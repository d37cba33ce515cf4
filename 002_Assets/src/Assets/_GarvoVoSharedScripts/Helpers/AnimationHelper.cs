/*
 * Motion helpers. Bounce tweens an object to 1.2 times its start scale over 0.1 s and, on
 * completion, back again. AnimateBezier and Shake are coroutines the caller must start. Each
 * advances a normalized timer by deltaTime/duration per frame, stops once the timer reaches 1,
 * then schedules onComplete through Run.After.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets._GarvoVoSharedScripts.Helpers
{
    public static class AnimationHelper
    {
        public static void Bounce(GameObject obj, Vector3 startscale)
        {
            Go.to(obj.transform, 0.1f, new GoTweenConfig()
                .scale(startscale*1.2f, false)
                .setEaseType(GoEaseType.BounceOut).onComplete(t =>
                {
                    Go.to(obj.transform, 0.1f, new GoTweenConfig()
                        .scale(startscale, false)
                        .setEaseType(GoEaseType.BounceOut));
                }));
        }

        public static IEnumerator AnimateBezier(Transform counter, Vector3 start, Vector3 control, Vector3 end, float duration, Action onComplete = null)
        {
            var timer = 0f;
            while (timer < 1)
            {
                // Example: duration 0.5 at 60 fps adds about 0.033 per frame, so roughly 30
                // frames. Vector3.Lerp clamps t, so an overshoot past 1 still lands on end.
                timer += Time.deltaTime*(1f/duration);
                counter.transform.position = LerpBezier(start, control, end, timer);
                yield return 0;
            }
            if (onComplete != null)
            {
                Run.After(0, onComplete);
            }
        }
        public static System.Collections.IEnumerator Shake(Transform target, float strength, float duration, Action onComplete = null)
        {
            var timer = 0f;
            var startpos = target.position;
            while (timer < 1)
            {
                timer += Time.deltaTime*(1f/duration);
                // Each axis gets an offset between 0 and strength, so the shake only pushes away
                // from startpos in the positive directions.
                target.transform.position = startpos + new Vector3(UnityEngine.Random.Range(0, strength), UnityEngine.Random.Range(0, strength), UnityEngine.Random.Range(0, strength));
                yield return 0;
            }
            // Restores the exact start position, because the last frame leaves a random offset
            // applied.
            target.position = startpos;

            if (onComplete != null)
            {
                Run.After(0, onComplete);
            }
        }

        static Vector3 LerpBezier(Vector3 start, Vector3 control, Vector3 end, float t)
        {
            // Lerps start toward control, then that point toward end, by the same t. Example in
            // one dimension with start 0, control 2, end 4 and t 0.5: Lerp(0,2) gives 1, then
            // Lerp(1,4) gives 2.5.
            return Vector3.Lerp(Vector3.Lerp(start, control, t), end, t);
        }
    }
}
