// Stand-in for DG.Tweening.Ease and its EaseManager (DOTween): the standard Robert Penner curves, and DOTween's
// Flash curves, computed for real on a normalized time 0..1 with DOTween's default overshoot/amplitude
// (1.70158) and period (0).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// In this stub, Linear is value 0. DOTween's Ease starts with Unset, so each value here is one
    /// lower than DOTween's, and the INTERNAL_ members are absent. Casting an int to Ease therefore
    /// gives a different curve.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
    }

    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;
        const double TwoPi = Math.PI * 2;
        const double HalfPi = Math.PI / 2;

        internal static float Evaluate(Ease ease, float t)
        {
            double s = Overshoot;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(t * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad:
                    t *= 2;
                    if (t < 1)
                        return 0.5f * t * t;
                    t -= 1;
                    return -0.5f * (t * (t - 2) - 1);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InOutCubic:
                    t *= 2;
                    if (t < 1)
                        return 0.5f * t * t * t;
                    t -= 2;
                    return 0.5f * (t * t * t + 2);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1; return -(t * t * t * t - 1);
                case Ease.InOutQuart:
                    t *= 2;
                    if (t < 1)
                        return 0.5f * t * t * t * t;
                    t -= 2;
                    return -0.5f * (t * t * t * t - 2);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1; return t * t * t * t * t + 1;
                case Ease.InOutQuint:
                    t *= 2;
                    if (t < 1)
                        return 0.5f * t * t * t * t * t;
                    t -= 2;
                    return 0.5f * (t * t * t * t * t + 2);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo:
                    if (t == 0 || t == 1)
                        return t;
                    t *= 2;
                    if (t < 1)
                        return (float)(0.5 * Math.Pow(2, 10 * (t - 1)));
                    return (float)(0.5 * (2 - Math.Pow(2, -10 * (t - 1))));
                case Ease.InCirc: return (float)-(Math.Sqrt(1 - t * t) - 1);
                case Ease.OutCirc: t -= 1; return (float)Math.Sqrt(1 - t * t);
                case Ease.InOutCirc:
                    t *= 2;
                    if (t < 1)
                        return (float)(-0.5 * (Math.Sqrt(1 - t * t) - 1));
                    t -= 2;
                    return (float)(0.5 * (Math.Sqrt(1 - t * t) + 1));
                case Ease.InElastic: return InElastic(t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return InOutElastic(t);
                case Ease.InBack: return (float)(t * t * ((s + 1) * t - s));
                case Ease.OutBack: t -= 1; return (float)(t * t * ((s + 1) * t + s) + 1);
                case Ease.InOutBack:
                    s *= 1.525;
                    t *= 2;
                    if (t < 1)
                        return (float)(0.5 * (t * t * ((s + 1) * t - s)));
                    t -= 2;
                    return (float)(0.5 * (t * t * ((s + 1) * t + s) + 2));
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? InBounceHalf(t * 2) : OutBounce(t * 2 - 1) * 0.5f + 0.5f;
                case Ease.Flash:
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash:
                    return FlashEase(ease, t);
                // An unlisted value falls back to linear here, whereas DOTween's EaseManager falls
                // back to OutQuad.
                default: return t;
            }
        }

        static float InBounceHalf(float t) { return (1 - OutBounce(1 - t)) * 0.5f; }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        static float InElastic(float t)
        {
            if (t == 0 || t == 1)
                return t;
            double period = 0.3, amplitude = Overshoot;
            double s0 = period / TwoPi * Math.Asin(1 / amplitude);
            t -= 1;
            return (float)-(amplitude * Math.Pow(2, 10 * t) * Math.Sin((t - s0) * TwoPi / period));
        }

        static float OutElastic(float t)
        {
            if (t == 0 || t == 1)
                return t;
            double period = 0.3, amplitude = Overshoot;
            double s1 = period / TwoPi * Math.Asin(1 / amplitude);
            return (float)(amplitude * Math.Pow(2, -10 * t) * Math.Sin((t - s1) * TwoPi / period) + 1);
        }

        static float InOutElastic(float t)
        {
            if (t == 0)
                return 0;
            t *= 2;
            if (t == 2)
                return 1;
            double period = 0.3 * 1.5, amplitude = Overshoot;
            double s = period / TwoPi * Math.Asin(1 / amplitude);
            t -= 1;
            if (t < 0)
                return (float)(-0.5 * (amplitude * Math.Pow(2, 10 * t) * Math.Sin((t - s) * TwoPi / period)));
            return (float)(amplitude * Math.Pow(2, -10 * t) * Math.Sin((t - s) * TwoPi / period) * 0.5 + 1);
        }

        // DOTween's Flash curves: the overshoot is the number of flashes; each step goes up then back down.
        static float FlashEase(Ease ease, float t)
        {
            float flashes = Overshoot;
            int step = (int)Math.Ceiling(t * flashes);
            float stepDuration = 1f / flashes;
            t -= stepDuration * (step - 1);
            float dir = step % 2 != 0 ? 1 : -1;
            if (dir < 0)
                t -= stepDuration;
            t = t * dir / stepDuration;
            float res;
            switch (ease)
            {
                case Ease.InFlash: res = t * t; break;
                case Ease.OutFlash: res = -t * (t - 2); break;
                case Ease.InOutFlash:
                    t *= 2;
                    if (t < 1)
                    {
                        res = 0.5f * t * t;
                    }
                    else
                    {
                        t -= 1;
                        res = -0.5f * (t * (t - 2) - 1);
                    }
                    break;
                default: res = t; break;
            }
            return res > 1 ? 1 : res;
        }
    }
}
