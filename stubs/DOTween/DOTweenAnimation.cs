// Stand-in for DG.Tweening.DOTweenAnimation (DOTween Pro): a component whose serialized settings describe one
// tween of its own object (anchored/local position, rotation, scale, punch, or the color/alpha of its Graphic).
// The tween is made in Awake and plays at once when autoPlay is set; its target is the GameObject. With the
// settings of a plain prefab (no animation type) it makes no tween and its calls do nothing.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This enum holds ten of DOTween Pro's animation types. Others, such as PunchRotation, the
    /// Shake types and Text, are absent.
    /// </summary>
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, PunchPosition, PunchScale }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;
        public int optionalInt0 = 10;
        public float optionalFloat0 = 1f;

        [NonSerialized] Tween m_Tween;

        void Awake() { CreateTween(); }

        void OnDestroy()
        {
            if (m_Tween != null)
                m_Tween.Kill();
            m_Tween = null;
        }

        void CreateTween()
        {
            var tween = MakeTween();
            if (tween == null)
                return;
            tween.target = gameObject;
            tween.delay = delay;
            tween.easeType = easeType;
            tween.SetLoops(loops, loopType);
            tween.autoKill = autoKill;
            tween.isRelative = isRelative;
            tween.isPlaying = autoPlay;
            tween.onKill = () => m_Tween = null;
            m_Tween = TweenManager.Add(tween);
        }

        Tween MakeTween()
        {
            var t = transform;
            Func<Vector3, Vector3, Vector3> add = (a, b) => a + b;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    // Here, Move tweens only a RectTransform's anchoredPosition3D, and the cast
                    // throws for a plain Transform. DOTween Pro moves a plain Transform's world
                    // position instead.
                    var rt = (RectTransform)t;
                    return new ValueTween<Vector3>(t, () => rt.anchoredPosition3D, x => rt.anchoredPosition3D = x, endValueV3, duration, Vector3.LerpUnclamped, add);
                case DOTweenAnimationType.LocalMove:
                    return new ValueTween<Vector3>(t, () => t.localPosition, x => t.localPosition = x, endValueV3, duration, Vector3.LerpUnclamped, add);
                case DOTweenAnimationType.Rotate:
                    return new ValueTween<Vector3>(t, () => t.eulerAngles, x => t.rotation = Quaternion.Euler(x), endValueV3, duration, Vector3.LerpUnclamped, add) { fixEnd = ShortcutExtensions.ShortestEuler };
                case DOTweenAnimationType.LocalRotate:
                    return new ValueTween<Vector3>(t, () => t.localEulerAngles, x => t.localRotation = Quaternion.Euler(x), endValueV3, duration, Vector3.LerpUnclamped, add) { fixEnd = ShortcutExtensions.ShortestEuler };
                case DOTweenAnimationType.Scale:
                    return new ValueTween<Vector3>(t, () => t.localScale, x => t.localScale = x, endValueV3, duration, Vector3.LerpUnclamped, add);
                case DOTweenAnimationType.PunchPosition:
                    return new PunchTween(t, () => t.localPosition, x => t.localPosition = x, endValueV3, duration, optionalInt0, optionalFloat0);
                case DOTweenAnimationType.PunchScale:
                    return new PunchTween(t, () => t.localScale, x => t.localScale = x, endValueV3, duration, optionalInt0, optionalFloat0);
                case DOTweenAnimationType.Color:
                    // Color and Fade drive only a Graphic here, and with no Graphic no tween is
                    // made. DOTween Pro also tweens sprites, renderers and lights.
                    var graphic = GetComponent<Graphic>();
                    if (graphic == null)
                        return null;
                    return new ValueTween<Color>(graphic, () => graphic.color, x => graphic.color = x, endValueColor, duration, Color.LerpUnclamped, (a, b) => a + b);
                case DOTweenAnimationType.Fade:
                    var faded = GetComponent<Graphic>();
                    if (faded == null)
                        return null;
                    return new ValueTween<float>(faded, () => faded.color.a, x =>
                    {
                        var c = faded.color;
                        c.a = x;
                        faded.color = c;
                    }, endValueFloat, duration, Mathf.LerpUnclamped, (a, b) => a + b);
                default:
                    return null;
            }
        }

        public void DOPlayForward() { m_Tween?.PlayForward(); }

        public void DOPlayBackwards() { m_Tween?.PlayBackwards(); }

        public void DORestart() { DORestart(false); }

        /// <summary>fromHere: a relative tween starts again from where the object is now.</summary>
        public void DORestart(bool fromHere)
        {
            if (m_Tween == null)
                return;
            if (fromHere && isRelative)
                m_Tween.startupDone = false;
            m_Tween.Restart();
        }
    }
}
