// Stand-in for DG.Tweening (DOTween): a small working tween engine driven by the engine's frame tick.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InBounce
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal bool isUpdateUnscaled;
        internal Ease easing = Ease.OutQuad;
        internal int loops = 1;
        internal int loopsDone;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal float duration;
        internal bool active = true;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Puts the tween at a time of its current loop (0..duration).
        internal abstract void Goto(float time);

        internal virtual void Rewind()
        {
        }

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < duration)
            {
                Goto(elapsed);
                return;
            }
            Goto(duration);
            loopsDone++;
            if (loops < 0 || loopsDone < loops)
            {
                elapsed = duration > 0 ? elapsed % duration : 0;
                Rewind();
                Goto(elapsed);
                return;
            }
            active = false;
            Call(onComplete);
        }

        // Callbacks that throw are logged and the tweens go on, as DOTween's safe mode does.
        internal static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> start;
        private Action<float> apply;

        // start runs on the first update: it reads the start value and returns the setter for an eased 0..1.
        internal Tweener(object target, float duration, Func<Action<float>> start)
        {
            this.target = target;
            this.duration = duration;
            this.start = start;
            DOTween.Add(this);
        }

        internal override void Goto(float time)
        {
            if (TargetGone)
            {
                return;
            }
            if (apply == null)
            {
                apply = start();
            }
            apply(Eases.Evaluate(easing, duration > 0 ? time / duration : 1));
        }
    }

    public class Sequence : Tween
    {
        private class Step
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Step> steps = new List<Step>();

        internal Sequence()
        {
            easing = Ease.Linear;
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            steps.Add(new Step { at = duration, tween = t });
            // Only one loop of t is counted and played here; DOTween gives a nested tween the time
            // of all its loops.
            duration += t.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            steps.Add(new Step { at = duration, callback = callback });
            return this;
        }

        internal override void Goto(float time)
        {
            float p = duration > 0 ? duration * Eases.Evaluate(easing, time / duration) : 0;
            foreach (Step s in steps)
            {
                if (s.done || p < s.at)
                {
                    continue;
                }
                if (s.callback != null)
                {
                    s.done = true;
                    Call(s.callback);
                    continue;
                }
                if (!s.tween.active)
                {
                    continue;
                }
                s.tween.Goto(Math.Min(p - s.at, s.tween.duration));
                if (p >= s.at + s.tween.duration)
                {
                    s.done = true;
                    Call(s.tween.onComplete);
                }
            }
        }

        internal override void Rewind()
        {
            foreach (Step s in steps)
            {
                s.done = false;
            }
        }
    }

    internal static class Eases
    {
        public static float Evaluate(Ease ease, float k)
        {
            k = Math.Max(0f, Math.Min(1f, k));
            switch (ease)
            {
                case Ease.OutQuad:
                    return k * (2 - k);
                case Ease.InCubic:
                    return k * k * k;
                case Ease.OutCubic:
                    return 1 - (1 - k) * (1 - k) * (1 - k);
                case Ease.InOutCubic:
                    return k < 0.5f ? 4 * k * k * k : 1 - (float)Math.Pow(2 - 2 * k, 3) / 2;
                case Ease.InBounce:
                    return 1 - OutBounce(1 - k);
                default:
                    return k;
            }
        }

        private static float OutBounce(float k)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (k < 1 / d)
            {
                return n * k * k;
            }
            if (k < 2 / d)
            {
                k -= 1.5f / d;
                return n * k * k + 0.75f;
            }
            if (k < 2.5f / d)
            {
                k -= 2.25f / d;
                return n * k * k + 0.9375f;
            }
            k -= 2.625f / d;
            return n * k * k + 0.984375f;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Tick += Update;
            Engine.Resetting += tweens.Clear;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Kills the tweens whose id or target equals targetOrId; returns how many.
        public static int Kill(object targetOrId)
        {
            return tweens.RemoveAll(t =>
            {
                bool hit = Equals(t.id, targetOrId) || Equals(t.target, targetOrId);
                if (hit)
                {
                    t.active = false;
                }
                return hit;
            });
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.TargetGone)
                {
                    t.active = false;
                }
                if (t.active)
                {
                    t.Advance(t.isUpdateUnscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isUpdateUnscaled = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easing = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(Lerp(a.x, b.x, k), Lerp(a.y, b.y, k), Lerp(a.z, b.z, k));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 from = t.position;
                return k => t.position = new Vector3(from.x, Lerp(from.y, endValue, k), from.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 from = t.localPosition;
                return k => t.localPosition = new Vector3(from.x, Lerp(from.y, endValue, k), from.z);
            });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 from = t.localScale;
                return k => t.localScale = Lerp(from, endValue, k);
            });
        }

        // Goes out by punch and back to the start scale, vibrato times.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 from = t.localScale;
                Vector3 to = new Vector3(from.x + punch.x, from.y + punch.y, from.z + punch.z);
                // Each swing here keeps its full size; DOTween's punch fades out toward the end of
                // the tween.
                return k => t.localScale = Lerp(from, to, (float)Math.Sin(Math.PI * vibrato * k));
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () =>
            {
                Vector2 from = t.anchoredPosition;
                return k => t.anchoredPosition = new Vector2(Lerp(from.x, endValue, k), from.y);
            });
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return new Tweener(g, duration, () =>
            {
                Color c = g.color;
                return k => g.color = new Color(Lerp(c.r, endValue.r, k), Lerp(c.g, endValue.g, k),
                    Lerp(c.b, endValue.b, k), Lerp(c.a, endValue.a, k));
            });
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return new Tweener(g, duration, () =>
            {
                Color c = g.color;
                return k => g.color = new Color(c.r, c.g, c.b, Lerp(c.a, endValue, k));
            });
        }

        public static Tweener DOValue(this Slider s, float endValue, float duration)
        {
            return new Tweener(s, duration, () =>
            {
                float from = s.value;
                return k => s.value = Lerp(from, endValue, k);
            });
        }

        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
