// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and the UI module): the tweens the
// game starts on a Transform (move, scale, rotation, punch, blendable local move), on UI elements (typewriter text,
// fill amount, alpha) and the calls that kill, restart or pause the tweens of a target. A Transform shortcut
// targets the Transform, a UI one the component, as in DOTween.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<Vector3, Vector3, Vector3> AddV3 = (a, b) => a + b;

        static Tweener Play<T>(ValueTween<T> tween) { return TweenManager.Add(tween); }

        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Play(new ValueTween<Vector3>(target, () => target.position, x => target.position = snapping ? Round(x) : x, endValue, duration, Vector3.LerpUnclamped, AddV3));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Play(new ValueTween<Vector3>(target, () => target.localScale, x => target.localScale = x, endValue, duration, Vector3.LerpUnclamped, AddV3));
        }

        /// <summary>RotateMode.Fast: Euler angles tweened the shortest way round on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var tween = new ValueTween<Vector3>(target, () => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, Vector3.LerpUnclamped, AddV3);
            tween.fixEnd = ShortestEuler;
            return Play(tween);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return TweenManager.Add(new PunchTween(target, () => target.localPosition, x => target.localPosition = snapping ? Round(x) : x, punch, duration, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return TweenManager.Add(new PunchTween(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity));
        }

        /// <summary>Moves by the value, adding each step's change to localPosition, so it blends with other moves.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            var moved = Vector3.zero;
            return Play(new ValueTween<Vector3>(target, () => moved, x =>
            {
                var diff = x - moved;
                moved = x;
                target.localPosition += snapping ? Round(diff) : diff;
            }, byValue, duration, Vector3.LerpUnclamped, AddV3));
        }

        // ---- Tweens of a target ----

        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = TweenManager.WithTarget(target);
            foreach (var t in tweens)
                t.Kill(complete);
            return tweens.Count;
        }

        public static int DORestart(this Component target)
        {
            var tweens = TweenManager.WithTarget(target);
            foreach (var t in tweens)
                t.Restart();
            return tweens.Count;
        }

        public static int DOPause(this Component target)
        {
            var tweens = TweenManager.WithTarget(target);
            foreach (var t in tweens)
                t.Pause();
            return tweens.Count;
        }

        // ---- UI ----

        /// <summary>Typewriter: the new text replaces the old one from the left as the tween runs.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return Play(new ValueTween<string>(target, () => target.text, x => target.text = x, endValue ?? "", duration, Typewriter, (a, b) => a + b));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Play(new ValueTween<float>(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration, Mathf.LerpUnclamped, (a, b) => a + b));
        }

        /// <summary>Tweens the alpha only; the color channels stay as they are.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Play(new ValueTween<float>(target, () => target.color.a, x =>
            {
                var c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b));
        }

        // ---- helpers ----

        internal static Vector3 ShortestEuler(Vector3 start, Vector3 end)
        {
            return new Vector3(start.x + Mathf.DeltaAngle(start.x, end.x), start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
        }

        static Vector3 Round(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }

        /// <summary>DOTween's string plugin: the first part of the new text, then what is left of the old one.</summary>
        internal static string Typewriter(string start, string end, float e)
        {
            int len = Mathf.Clamp((int)Math.Round(end.Length * e), 0, end.Length);
            var result = end.Substring(0, len);
            if (len < end.Length && len < start.Length)
            {
                int keep = start.Length > end.Length ? start.Length - (int)(start.Length * ((float)len / end.Length)) : start.Length - len;
                result += start.Substring(len, Math.Min(keep, start.Length - len));
            }
            return result;
        }
    }
}
