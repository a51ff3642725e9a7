// Stand-in for DG.Tweening.DOVirtual (DOTween): a virtual float tween that hands each value to a callback, and
// EasedValue, which computes a value along an ease curve.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return TweenManager.Add(new ValueTween<float>(null, () => value, x =>
            {
                value = x;
                onVirtualUpdate(x);
            }, to, duration, UnityEngine.Mathf.LerpUnclamped, (a, b) => a + b));
        }

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            return from + (to - from) * EaseManager.Evaluate(easeType, lifetimePercentage);
        }
    }
}
