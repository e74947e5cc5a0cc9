// Stand-in for the DOTween package: tweens that start at their first update, move linearly by
// the frame's time, and call OnComplete once at their end; sequences play their parts in turn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback _onComplete;
        internal bool _killed;

        /// <summary>
        /// Advances by dt; true once finished.
        /// </summary>
        internal abstract bool Step(float dt);

        public void Kill()
        {
            _killed = true;
        }

        internal bool Finish()
        {
            _onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<float, bool> _step;

        internal Tweener(Func<float, bool> step)
        {
            _step = step;
        }

        internal override bool Step(float dt)
        {
            return _step(dt) && Finish();
        }

        internal static Tweener Create<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            bool started = false;
            T start = default(T);
            float elapsed = 0;
            return DOTween.Add(new Tweener(dt =>
            {
                if (!started)
                {
                    started = true;
                    start = getter();
                }
                elapsed += dt;
                float k = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
                // Progress is linear in time here. DOTween eases with OutQuad by default, so at
                // half the duration this gives half the distance where DOTween gives three
                // quarters.
                setter(lerp(start, end, k));
                return k >= 1;
            }));
        }
    }

    public class Sequence : Tween
    {
        private readonly Queue<Tween> _parts = new Queue<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            _parts.Enqueue(tween);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            float elapsed = 0;
            _parts.Enqueue(new Tweener(dt => (elapsed += dt) >= interval));
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _parts.Enqueue(new Tweener(dt =>
            {
                callback();
                return true;
            }));
            return this;
        }

        public Sequence Play()
        {
            return this;
        }

        internal override bool Step(float dt)
        {
            // A finished part's leftover time is dropped and the next part starts with 0, while in
            // DOTween the parts share one timeline so the overflow carries on. Parts that end at
            // once, such as callbacks, still run in the same update.
            while (_parts.Count > 0 && _parts.Peek().Step(dt))
            {
                _parts.Dequeue();
                dt = 0;
            }
            return _parts.Count == 0 && Finish();
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        /// <summary>
        /// Called by the frame loop; a negative time kills every tween. A tween whose target
        /// throws is killed and the exception logged.
        /// </summary>
        internal static void Update(float dt)
        {
            foreach (var tween in _tweens.ToArray())
            {
                bool done = true;
                try
                {
                    done = dt < 0 || tween._killed || tween.Step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (done)
                {
                    _tweens.Remove(tween);
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween._onComplete = action;
            return tween;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(() => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, k) => a + (b - a) * k);
        }
    }
}
