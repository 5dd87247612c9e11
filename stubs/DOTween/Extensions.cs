// Stand-in for DOTween (DG.Tweening, Demigiant, with its UI and TextMeshPro modules): the shortcuts and settings the game calls. Not the real library.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new CallbackTween { m_Delay = delay, m_Unscaled = ignoreTimeScale, m_OnComplete = callback };
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
            }
            t.m_Active = false;
            (t as Sequence)?.KillChildren();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            // Append and Join here add to the sequence even after it has started, and even a tween
            // that is killed or already in a sequence; DOTween ignores the add in each of these
            // cases.
            s.Add(t, s.End);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, s.LastStart);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.m_Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }
    }

    internal static class Tweens
    {
        internal static Tweener Vector(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snapping)
        {
            return new ValueTweener(target, duration, () =>
            {
                Vector3 start = get();
                return t => set(Snap(start + (end - start) * t, snapping));
            });
        }

        // Each Euler angle turns the short way round to the end angle, as RotateMode.Fast does.
        internal static Tweener Rotation(UnityEngine.Object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Vector3 end)
        {
            return new ValueTweener(target, duration, () =>
            {
                Vector3 start = get().eulerAngles;
                Vector3 delta = new Vector3(Turn(start.x, end.x), Turn(start.y, end.y), Turn(start.z, end.z));
                return t => set(Quaternion.Euler(start + delta * t));
            });
        }

        internal static Tweener Tint(Graphic target, Color end, float duration)
        {
            return new ValueTweener(target, duration, () =>
            {
                Color start = target.color;
                return t => target.color = new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t, start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t);
            });
        }

        private static float Turn(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in DOTweenComponent.Tweens.ToArray())
            {
                if (tween.m_Active && !tween.m_Nested && ReferenceEquals(tween.m_Target, target))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweens.Rotation(target, duration, () => target.localRotation, v => target.localRotation = v, endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, duration, () => target.position, v => target.position = v, endValue, snapping);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweens.Rotation(target, duration, () => target.rotation, v => target.rotation = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue, false);
        }

        // Moves the local position through vibrato points a second, each a random turn (UnityEngine.Random) away
        // from the last, shrinking to nothing with fadeOut, and ends back at the start position.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            Tweener tween = new ValueTweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                int count = Math.Max(2, (int)(vibrato * duration));
                Vector3[] points = new Vector3[count];
                float spread = randomnessMode == ShakeRandomnessMode.Harmonic ? randomness * 0.5f : randomness;
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 0; i < count - 1; i++)
                {
                    if (i > 0)
                    {
                        angle += 180f + UnityEngine.Random.Range(-spread, spread);
                    }
                    float pitch = UnityEngine.Random.Range(-spread, spread) * MathF.PI / 360f;
                    float size = fadeOut ? 1f - (float)i / (count - 1) : 1f;
                    float yaw = angle * MathF.PI / 180f;
                    points[i] = new Vector3(MathF.Cos(yaw) * MathF.Cos(pitch) * strength.x, MathF.Sin(yaw) * MathF.Cos(pitch) * strength.y, MathF.Sin(pitch) * strength.z) * size;
                }
                return t =>
                {
                    float at = Math.Clamp(t, 0f, 1f) * count;
                    int index = Math.Min((int)at, count - 1);
                    Vector3 from = index == 0 ? Vector3.zero : points[index - 1];
                    target.localPosition = Tweens.Snap(start + from + (points[index] - from) * (at - index), snapping);
                };
            });
            tween.m_Ease = Ease.Linear;
            return tween;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, snapping);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, duration, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, snapping);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweens.Tint(target, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener(target, duration, () =>
            {
                float start = target.alpha;
                return t => target.alpha = start + (endValue - start) * t;
            });
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return Tweens.Tint(target, endValue, duration);
        }
    }
}
