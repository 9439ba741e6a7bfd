// Replacement for DG.Tweening (not served by NuGet): the anchored-position tween the client
// plays, run each frame by a "[DOTween]" object as the library does, with OnComplete and Kill.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal RectTransform target;
        internal float startValue;
        internal float endValue;
        internal float duration;
        internal float elapsed;
        internal bool snapping;
        internal TweenCallback onComplete;

        /// <summary>
        /// Moves anchoredPosition.x to where the elapsed time puts it; true once at the end.
        /// </summary>
        internal bool Goto(float time)
        {
            elapsed = time < duration ? time : duration;
            float x = startValue + (endValue - startValue) * (duration > 0 ? elapsed / duration : 1);
            target.anchoredPosition.x = snapping ? (float)System.Math.Round(x) : x;
            return elapsed >= duration;
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        private static DOTweenComponent _component;

        internal static void Add(Tween tween)
        {
            if (_component == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
                tweens.Clear();
            }
            tweens.Add(tween);
        }

        /// <summary>
        /// Stops the tweens that are targetOrId or have it as their target; with complete they
        /// are put at their end value and their OnComplete is called.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = tweens.FindAll(tween => targetOrId == tween || targetOrId == (object)tween.target);
            foreach (var tween in killed)
            {
                tweens.Remove(tween);
                if (complete)
                {
                    tween.Goto(tween.duration);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
            return killed.Count;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            foreach (var tween in DOTween.tweens.ToArray())
            {
                if (DOTween.tweens.Contains(tween) && tween.Goto(tween.elapsed + Time.deltaTime))
                {
                    DOTween.tweens.Remove(tween);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var tween = new Tweener
            {
                target = target,
                startValue = target.anchoredPosition.x,
                endValue = endValue,
                duration = duration,
                snapping = snapping
            };
            DOTween.Add(tween);
            return tween;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
