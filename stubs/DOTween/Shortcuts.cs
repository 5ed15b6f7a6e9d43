// Stand-in for DG.Tweening shortcut and settings extensions (DOTween is not on this machine): the DO* tweens and Set*/On* chains src uses.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> Lf = Mathf.LerpUnclamped;
        static readonly Func<float, float, float> Af = (a, b) => a + b;
        static readonly Func<Vector3, Vector3, Vector3> Av = (a, b) => a + b;
        // Euler angles the short way round on each axis.
        static readonly Func<Vector3, Vector3, float, Vector3> Lrot = (a, b, f) =>
            a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)) * f;

        static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration) =>
            DOTween.Make(target, () => get().a, v => { var c = get(); c.a = v; set(c); }, end, duration, Lf, Af);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lf, Af);
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.Make(target, () => target.volume, v => target.volume = v, endValue, duration, Lf, Af);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped, (a, b) => a + b);

        public static Tweener DOText(this Text target, string endValue, float duration) =>
            DOTween.Make(target, () => target.text, v => target.text = v, endValue, duration,
                (a, b, f) => b.Substring(0, Math.Min(b.Length, (int)Math.Round(b.Length * f))), null);

        /// <summary>
        /// The snapping argument is ignored here and in DOMoveX, DOMoveY, DOLocalMoveY and
        /// DOAnchorPos, while DOTween rounds every tweened value to a whole number when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, Av);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.position.x, v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration, Lf, Af);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.position.y, v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration, Lf, Af);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Lf, Af);
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b);

        /// <summary>
        /// The RotateMode argument is ignored here and in DOLocalRotate, so every mode turns the
        /// short way round each axis. In DOTween, FastBeyond360 can turn past 360 degrees, and the
        /// two axis-add modes add the end value to the current rotation.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Lrot, Av);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, Lrot, Av);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, Av);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.Make(target, () => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, Lf, Af);

        // Jumps about the start position, vibrato times over the duration, fading out; ends exactly at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The randomness and snapping arguments are ignored, so each jump goes to a random
            // point in a cube around the start. DOTween uses randomness to limit how far the
            // direction changes between jumps, and with 0 it shakes along a single direction.
            var seed = new System.Random().Next();
            Vector3 a = default;
            var t = new Tweener { target = target, duration = duration, ease = Ease.Linear };
            t.startup = () => a = target.position;
            t.apply = f =>
            {
                if (f >= 1f) { target.position = a; return; }
                var r = new System.Random(seed + (int)(f * vibrato));
                var d = new Vector3((float)r.NextDouble() * 2f - 1f, (float)r.NextDouble() * 2f - 1f, (float)r.NextDouble() * 2f - 1f);
                target.position = a + d * (strength * (fadeOut ? 1f - f : 1f));
            };
            return DOTween.Add(t);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
