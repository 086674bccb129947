// Plain stand-in for DOTween (DG.Tweening), written from the game's calls: the shortcut extensions the scripts use,
// From() and OnComplete(). Tweens advance each frame of the engine stand-in by scaled time, linearly; at the end they
// set the end value and call OnComplete once. A tween takes its start value at its first update (From() at once), a
// zero-length tween completes on the next frame, DOKill drops a target's tweens without OnComplete and a tween whose
// target was destroyed is dropped silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum ScrambleMode
    {
        None,
        Numerals
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal int madeFrame;
        internal bool started;
        internal Action startup;
        internal Action<float> apply;
        internal Action from;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            Tweener t = new Tweener { target = target, duration = duration, madeFrame = Host.frame };
            T start = default(T);
            T to = end;
            t.startup = () => start = get();
            // Progress goes into the lerp unchanged, so every tween here is linear, while
            // DOTween's default ease is OutQuad, which starts fast and slows toward the end.
            t.apply = p => set(lerp(start, to, p));
            t.from = () =>
            {
                to = get();
                start = end;
                set(end);
            };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t) || t.madeFrame == Host.frame)
                {
                    continue;
                }
                if (!t.target)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (!t.started)
                {
                    t.started = true;
                    t.startup();
                }
                t.elapsed += deltaTime;
                if (t.elapsed < t.duration)
                {
                    t.apply(t.elapsed / t.duration);
                    continue;
                }
                t.apply(1f);
                tweens.Remove(t);
                if (t.onComplete != null)
                {
                    try
                    {
                        t.onComplete();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.Log(e);
                    }
                }
            }
        }

        internal static float Lerp(float a, float b, float p)
        {
            return a + (b - a) * p;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Jumps to the given value at once and runs back to the value the target had.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.from();
            t.started = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, DOTween.Lerp);
        }

        /// <summary>
        /// Shakes the local position around its start, less and less, and ends where it started.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 start = Vector3.zero;
            // The vibrato and randomness arguments are ignored here: each frame takes a fresh
            // random x and y offset of up to strength, shrinking linearly to nothing, whereas
            // DOTween uses vibrato for how often it shakes and randomness for how much the
            // direction varies.
            Tweener t = DOTween.Make(target, () => 0f, p => target.localPosition = p >= 1f ? start : start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1f - p)), 1f, duration, DOTween.Lerp);
            t.startup = () => start = target.localPosition;
            return t;
        }

        public static int DOKill(this Component target)
        {
            return DOTween.tweens.RemoveAll(t => t.target == target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        }

        /// <summary>
        /// Writes the new text from left to right, the part not yet written scrambled with digits; ends on the text.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled and scrambleChars are ignored here, so a rich text tag can show cut
            // in half while the text is written, which DOTween avoids when richTextEnabled is
            // true.
            return DOTween.Make(target, () => target.text, s => target.text = s, endValue, duration, (from, to, p) =>
            {
                int shown = (int)(to.Length * p);
                if (p >= 1f || scrambleMode == ScrambleMode.None)
                {
                    return p >= 1f ? to : to.Substring(0, shown) + from.Substring(Math.Min(shown, from.Length));
                }
                char[] rest = new char[to.Length - shown];
                for (int i = 0; i < rest.Length; i++)
                {
                    rest[i] = (char)('0' + UnityEngine.Random.Range(0, 10));
                }
                return to.Substring(0, shown) + new string(rest);
            });
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>
    /// The scripts only import this namespace.
    /// </summary>
    public static class EaseManager
    {
    }
}
