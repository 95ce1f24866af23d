// Stands in for DOTween (DG.Tweening): tweens stepped by the Engine frame loop; DOTweenAnimation plays instantly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, TopDown2D }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        public float timeScale = 1f;
        public object target, id;
        internal float duration, pos;
        internal int loops = 1, done;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, playing = true, started, complete, killed;
        internal TweenCallback onComplete, onKill;
        internal Action startup;
        internal Action<float> apply;
        internal float[] lengths; // path tweens: arc length at each point, the start position first

        internal Tween() { }

        internal void Update(float dt)
        {
            if (killed || !playing || complete)
            {
                return;
            }
            Start();
            pos += dt * timeScale;
            bool end = duration <= 0;
            while (!end && pos >= duration)
            {
                if (loops >= 0 && done + 1 >= loops)
                {
                    end = true;
                }
                else
                {
                    pos -= duration;
                    done++;
                }
            }
            if (end)
            {
                pos = duration;
            }
            Apply();
            if (end)
            {
                Done();
            }
        }

        internal void Start()
        {
            if (!started)
            {
                started = true;
                startup?.Invoke();
            }
        }

        internal void Apply()
        {
            float t = duration > 0 ? Math.Min(pos / duration, 1f) : 1f;
            if (loopType == LoopType.Yoyo && done % 2 == 1)
            {
                t = 1 - t;
            }
            switch (ease)
            {
                case Ease.Linear: break;
                case Ease.InQuad: t *= t; break;
                case Ease.InOutQuad: t = t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t); break;
                default: t *= 2 - t; break;
            }
            apply?.Invoke(t);
        }

        internal void Done()
        {
            complete = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill)
            {
                KillNow();
            }
        }

        internal void KillNow()
        {
            if (!killed)
            {
                killed = true;
                onKill?.Invoke();
            }
        }

        internal void Reset(bool play)
        {
            done = 0;
            pos = 0;
            complete = false;
            playing = play;
            if (started)
            {
                Apply();
            }
        }

        internal void Finish()
        {
            if (loops < 0 || complete || killed)
            {
                return;
            }
            Start();
            done = loops - 1;
            pos = duration;
            Apply();
            Done();
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
    }

    public static class DOTween
    {
        public static float timeScale = 1f;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Make(object target, float duration, Action startup, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static List<Tween> Find(object targetOrId)
        {
            return tweens.Where(t => !t.killed && targetOrId != null
                && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))).ToList();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float s = 0;
            return Make(null, duration, () => s = getter(), f => setter(s + (endValue - s) * f));
        }

        public static bool IsTweening(object targetOrId)
        {
            return Find(targetOrId).Count > 0;
        }

        public static void Restart(object targetOrId)
        {
            foreach (var t in Find(targetOrId))
            {
                t.Reset(true);
            }
            if (targetOrId is string id)
            {
                DOTweenAnimation.All(id, true);
            }
        }

        /// <summary>Engine.Step: one frame. As in safe mode, a tween whose target was destroyed is killed
        /// (OnKill runs) and one that throws is logged and dropped.</summary>
        public static void Tick(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                try
                {
                    if (t.target is UnityEngine.Object o && o == null)
                    {
                        t.KillNow();
                    }
                    else
                    {
                        t.Update(dt * timeScale);
                    }
                }
                catch (Exception x)
                {
                    t.killed = true;
                    Debug.LogException(x);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        public static void ResetAll()
        {
            tweens.Clear();
            timeScale = 1f;
        }
    }

    public static class TweenSettingsExtensions
    {
        static T Set<T>(T t, Action<Tween> set) where T : Tween
        {
            if (t != null)
            {
                set(t);
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, x => x.ease = ease);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
            => Set(t, x => { x.loops = loops < 0 ? -1 : Math.Max(loops, 1); x.loopType = loopType; });

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
            => Set(t, x => x.autoKill = autoKillOnCompletion);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onComplete = action);

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onKill = action);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                if (complete)
                {
                    t.Finish();
                }
                t.KillNow();
            }
        }

        /// <summary>Jumps a path tween to path point waypointIndex (an index into the points given to DOPath).</summary>
        public static void GotoWaypoint(this Tween t, int waypointIndex, bool andPlay = false)
        {
            if (t == null || t.killed || t.lengths == null)
            {
                return;
            }
            var l = t.lengths;
            float total = l[l.Length - 1];
            t.pos = total > 0 ? l[Math.Clamp(waypointIndex + 1, 0, l.Length - 1)] / total * t.duration : 0;
            t.complete = false;
            t.playing = andPlay;
            t.Apply();
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener VecTo(Transform tr, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end, float d)
        {
            Vector3 s = default, e = default;
            return DOTween.Make(tr, d, () => { s = get(); e = end(s); }, f => set(s + (e - s) * f));
        }

        static Tweener ColorTo(object target, Func<Color> get, Action<Color> set, Func<Color, Color> end, float d)
        {
            Color s = default, e = default;
            return DOTween.Make(target, d, () => { s = get(); e = end(s); }, f => set(new Color(s.r + (e.r - s.r) * f,
                s.g + (e.g - s.g) * f, s.b + (e.b - s.b) * f, s.a + (e.a - s.a) * f)));
        }

        public static Tweener DOMove(this Transform tr, Vector3 endValue, float duration)
            => VecTo(tr, () => tr.position, v => tr.position = v, s => endValue, duration);

        public static Tweener DOScale(this Transform tr, Vector3 endValue, float duration)
            => VecTo(tr, () => tr.localScale, v => tr.localScale = v, s => endValue, duration);

        public static Tweener DOScale(this Transform tr, float endValue, float duration)
            => tr.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform tr, float endValue, float duration)
            => VecTo(tr, () => tr.localScale, v => tr.localScale = v, s => new Vector3(s.x, endValue, s.z), duration);

        /// <summary>Shakes round the start position (x, y) and ends back on it.</summary>
        public static Tweener DOShakePosition(this Transform tr, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 s = default;
            return DOTween.Make(tr, duration, () => s = tr.position, f =>
            {
                // randomness and snapping are ignored: this stub shakes along a fixed sine
                // pattern, whereas DOTween picks random directions.
                float a = f * duration * vibrato * 2 * MathF.PI, k = f >= 1 ? 0 : strength * (fadeOut ? 1 - f : 1);
                tr.position = s + new Vector3(MathF.Sin(a), MathF.Cos(a * 1.3f), 0) * k;
            });
        }

        /// <summary>From the current position through the points, at constant speed along straight segments.</summary>
        public static Tweener DOPath(this Transform tr, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored here, so CatmullRom still moves in
            // straight lines, unlike DOTween's curved path.
            var p = new Vector3[path.Length + 1];
            Tweener t = null;
            t = DOTween.Make(tr, duration, () =>
            {
                p[0] = tr.position;
                path.CopyTo(p, 1);
                t.lengths = new float[p.Length];
                for (int i = 1; i < p.Length; i++)
                {
                    t.lengths[i] = t.lengths[i - 1] + Vector3.Distance(p[i - 1], p[i]);
                }
            }, f =>
            {
                var l = t.lengths;
                float d = f * l[l.Length - 1];
                int i = Math.Min(1, l.Length - 1);
                while (i < l.Length - 1 && l[i] < d)
                {
                    i++;
                }
                float seg = i > 0 ? l[i] - l[i - 1] : 0;
                tr.position = seg > 0 ? p[i - 1] + (p[i] - p[i - 1]) * ((d - l[i - 1]) / seg) : p[i];
            });
            t.Start();
            return t;
        }

        public static void DOKill(this Component target, bool complete = false)
        {
            foreach (var t in DOTween.Find(target))
            {
                t.Kill(complete);
            }
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void DORewind(this Component target, bool includeDelay = true)
        {
            foreach (var t in DOTween.Find(target))
            {
                t.Reset(false);
            }
        }

        public static void DOTogglePause(this Component target)
        {
            foreach (var t in DOTween.Find(target))
            {
                t.playing = !t.playing && !t.complete;
            }
        }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
            => ColorTo(r, () => r.color, c => r.color = c, s => endValue, duration);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => ColorTo(r, () => r.color, c => r.color = c, s => new Color(s.r, s.g, s.b, endValue), duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            float s = 0;
            return DOTween.Make(g, duration, () => s = g.alpha, f => g.alpha = s + (endValue - s) * f);
        }
    }

    /// <summary>Scene-set animation by id; instant: forward fires onComplete, backwards onRewind.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// In this stub an animation plays only when one of its methods is called; DOTween's
        /// DOTweenAnimation also plays on start by default.
        /// </summary>
        public string id = "";
        public UnityEvent onComplete = new UnityEvent(), onRewind = new UnityEvent();
        public int timesPlayed, timesRewound;

        public void DOPlayForward() => Play(true);
        /// <summary>
        /// fromHere is ignored in this stub; in DOTween it lets a relative animation restart from
        /// the target's current position.
        /// </summary>
        public void DORestart(bool fromHere = false) => Play(true);
        public void DOPlayBackwards() => Play(false);
        public void DORestartById(string id) => ById(id);
        public void DORestartAllById(string id) => All(id, true);
        public void DOPlayForwardAllById(string id) => All(id, true);
        public void DOPlayBackwardsAllById(string id) => All(id, false);

        void Play(bool forward)
        {
            if (forward)
            {
                timesPlayed++;
                onComplete?.Invoke();
            }
            else
            {
                timesRewound++;
                onRewind?.Invoke();
            }
        }

        void ById(string id)
        {
            foreach (var a in GetComponents<DOTweenAnimation>())
            {
                if (a != null && a.id == id)
                {
                    a.Play(true);
                }
            }
        }

        internal static void All(string id, bool forward)
        {
            foreach (var go in Engine.Objects.ToList())
            {
                foreach (var a in go.GetComponents<DOTweenAnimation>())
                {
                    if (a != null && a.id == id)
                    {
                        a.Play(forward);
                    }
                }
            }
        }
    }
}
