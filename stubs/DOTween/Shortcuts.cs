// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI, the TMP text shortcut) and
// DOTweenPath: each shortcut tweens one property of its target, which the tween dies with; punch, shake, text and
// path tweens compute their value from the start value and the eased time.
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener F(object target, DOGetter<float> g, DOSetter<float> s, float end, float d, bool snap = false) =>
            DOTween.To(g, snap ? v => s(Mathf.Round(v)) : s, end, d).SetTarget(target);

        internal static Tweener V3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d, bool snap = false) =>
            DOTween.To(g, snap ? v => s(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z))) : s, end, d).SetTarget(target);

        // A tween that adds an offset (from the eased time) to the start value and ends back on it.
        internal static Tweener Offset(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, float d, System.Func<float, Vector3> offset)
        {
            var t = (ValueTweener<Vector3>)DOTween.To(g, s, Vector3.zero, d).SetTarget(target).SetEase(Ease.Linear);
            t.custom = (start, e) => start + offset(e);
            return t;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V3(t, () => t.position, v => t.position = v, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            F(t, () => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            F(t, () => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            F(t, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), endValue, duration, snapping);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Offset(t, () => t.localScale, v => t.localScale = v, duration, e => punch * Motion.Punch(e, vibrato, elasticity));

        /// <summary>
        /// The snapping argument is ignored in this stub, so the shake offsets are never rounded to
        /// whole values, unlike DOTween, which snaps them when snapping is true.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3[] points = Motion.ShakePoints(duration, Vector3.one * strength, vibrato, randomness, fadeOut, false);
            return Offset(t, () => t.localPosition, v => t.localPosition = v, duration, e => Motion.Along(points, e));
        }

        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            DOTween.To(() => m.color, c => m.color = c, endValue, duration).SetTarget(m);

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
        {
            int id = Shader.PropertyToID(property);
            return F(m, () => m.GetFloat(id), v => m.SetFloat(id, v), endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) =>
            F(c, () => c.orthographicSize, v => c.orthographicSize = v, endValue, duration);

        // Writes the new text over the old one from the left; the part still to come shows scrambled characters.
        public static Tweener DOText(this TMP_Text text, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // The richTextEnabled argument is ignored in this stub: tags inside endValue are
            // written out one character at a time, so a half-written tag can show. DOTween instead
            // reads rich-text tags correctly while animating when richTextEnabled is true.
            endValue = endValue ?? "";
            var t = new ValueTweener<string>(() => text.text, s => text.text = s, endValue, duration, null, null);
            t.custom = (start, e) => Motion.Text(start, endValue, e, scrambleMode, scrambleChars);
            return t.SetTarget(text).SetEase(Ease.Linear);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            ShortcutExtensions.F(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.To(() => g.color, c => g.color = c, endValue, duration).SetTarget(g);

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            ShortcutExtensions.F(image, () => image.fillAmount, v => image.fillAmount = v, Mathf.Clamp01(endValue), duration);

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration) =>
            ShortcutExtensions.F(group, () => group.alpha, a => group.alpha = a, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform r, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.V3(r, () => r.anchoredPosition, v => r.anchoredPosition = v, endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform r, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.F(r, () => r.anchoredPosition.y, v => r.anchoredPosition = new Vector2(r.anchoredPosition.x, v), endValue, duration, snapping);

        public static Tweener DOSizeDelta(this RectTransform r, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.V3(r, () => r.sizeDelta, v => r.sizeDelta = v, endValue, duration, snapping);

        /// <summary>
        /// The snapping argument is ignored in this stub, so the anchored position is never rounded
        /// to whole values, unlike DOTween, which snaps it when snapping is true.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform r, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3[] points = Motion.ShakePoints(duration, Vector3.one * strength, vibrato, randomness, fadeOut, true);
            return ShortcutExtensions.Offset(r, () => r.anchoredPosition, v => r.anchoredPosition = v, duration, e => Motion.Along(points, e));
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.F(s, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, endValue, duration, snapping);
    }

    internal static class Motion
    {
        // Swings toward the punch and back (less far back with a low elasticity), fading out by the end.
        internal static float Punch(float t, int vibrato, float elasticity)
        {
            float s = Mathf.Sin(t * Mathf.PI * Mathf.Max(1, vibrato));
            return (s < 0f ? s * Mathf.Clamp01(elasticity) : s) * (1f - t);
        }

        // Offsets from rest, each roughly opposite to the last, drawn with UnityEngine.Random; the last is rest.
        internal static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut, bool flat)
        {
            int n = Mathf.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            Vector3 dir = Random.onUnitSphere;
            for (int i = 1; i < n; i++)
            {
                Vector3 r = Random.insideUnitSphere * (randomness / 90f);
                dir = -dir + r;
                if (flat)
                {
                    dir.z = 0f;
                }
                dir = dir.sqrMagnitude > 1e-6f ? dir.normalized : Vector3.right;
                points[i] = Vector3.Scale(strength, dir) * (fadeOut ? 1f - i / (float)n : 1f);
            }
            return points;
        }

        internal static Vector3 Along(Vector3[] points, float t)
        {
            float f = Mathf.Clamp01(t) * (points.Length - 1);
            int i = Mathf.Min((int)f, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
        }

        internal static string Text(string start, string end, float t, ScrambleMode mode, string chars)
        {
            int n = t >= 1f ? end.Length : Mathf.Clamp((int)(end.Length * t), 0, end.Length);
            var sb = new StringBuilder(end, 0, n, end.Length);
            if (mode == ScrambleMode.None)
            {
                return start.Length > n ? sb.Append(start, n, start.Length - n).ToString() : sb.ToString();
            }
            const string lower = "abcdefghijklmnopqrstuvwxyz", upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ", digits = "0123456789";
            string set = mode == ScrambleMode.Lowercase ? lower : mode == ScrambleMode.Uppercase ? upper
                : mode == ScrambleMode.Numerals ? digits : mode == ScrambleMode.Custom && !string.IsNullOrEmpty(chars) ? chars : upper + lower + digits;
            for (int i = n; i < end.Length; i++)
            {
                sb.Append(set[Random.Range(0, set.Length)]);
            }
            return sb.ToString();
        }
    }

    // A path through waypoints from the start value, walked at an even speed along its length.
    internal sealed class TweenPath
    {
        readonly Vector3[] waypoints;
        readonly bool relative;
        readonly PathType type;
        readonly List<Vector3> samples = new List<Vector3>();
        readonly List<float> lengths = new List<float>();
        const int Steps = 10;
        Vector3 builtFrom;

        internal TweenPath(Vector3[] waypoints, PathType type, bool relative)
        {
            this.waypoints = waypoints;
            this.type = type;
            this.relative = relative;
        }

        void Build(Vector3 start)
        {
            if (samples.Count > 0 && builtFrom == start)
            {
                return;
            }
            builtFrom = start;
            samples.Clear();
            lengths.Clear();
            var p = new List<Vector3> { start };
            foreach (Vector3 w in waypoints)
            {
                p.Add(relative ? start + w : w);
            }
            samples.Add(start);
            for (int i = 0; i + 1 < p.Count; i++)
            {
                Vector3 a = p[Mathf.Max(0, i - 1)], b = p[i], c = p[i + 1], d = p[Mathf.Min(p.Count - 1, i + 2)];
                int steps = type == PathType.CatmullRom ? Steps : 1;
                for (int k = 1; k <= steps; k++)
                {
                    float u = k / (float)steps;
                    samples.Add(type == PathType.CatmullRom
                        ? 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (3f * b - a - 3f * c + d) * (u * u * u))
                        : c);
                }
            }
            lengths.Add(0f);
            for (int i = 1; i < samples.Count; i++)
            {
                lengths.Add(lengths[i - 1] + Vector3.Distance(samples[i - 1], samples[i]));
            }
        }

        internal Vector3 At(Vector3 start, float t)
        {
            Build(start);
            float total = lengths[lengths.Count - 1], d = Mathf.Clamp01(t) * total;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < d)
            {
                i++;
            }
            if (samples.Count < 2)
            {
                return start;
            }
            float seg = lengths[i] - lengths[i - 1];
            return Vector3.LerpUnclamped(samples[i - 1], samples[i], seg > 0f ? (d - lengths[i - 1]) / seg : 1f);
        }

        // The eased time (0..1) at which the path reaches waypoint index (0 = the start).
        internal float WaypointTime(ValueTweener<Vector3> tween, int index)
        {
            Build(tween.start);
            int stepsPer = type == PathType.CatmullRom ? Steps : 1;
            float total = lengths[lengths.Count - 1];
            float f = total > 0f ? lengths[Mathf.Clamp(index * stepsPer, 0, lengths.Count - 1)] / total : 0f;
            float lo = 0f, hi = 1f;
            for (int k = 0; k < 24; k++)
            {
                float mid = (lo + hi) / 2f;
                if (tween.Eased(mid) < f)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            return hi;
        }
    }

    // Stand-in for DOTween Pro's DOTweenPath: a component that moves its transform along its waypoints ("wps").
    public class DOTweenPath : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public PathType pathType;
        public bool isLocal;
        public bool relative;
        public bool autoPlay = true;
        public bool autoKill = true;
        public List<Vector3> wps = new List<Vector3>();
        Tween tween;

        void Awake() => GetTween();

        public Tween GetTween()
        {
            if (tween == null)
            {
                Transform t = transform;
                var path = new TweenPath(wps.ToArray(), pathType, relative);
                var v = isLocal
                    ? (ValueTweener<Vector3>)ShortcutExtensions.V3(t, () => t.localPosition, p => t.localPosition = p, Vector3.zero, duration)
                    : (ValueTweener<Vector3>)ShortcutExtensions.V3(t, () => t.position, p => t.position = p, Vector3.zero, duration);
                v.path = path;
                v.custom = path.At;
                tween = v.SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill);
                if (!autoPlay)
                {
                    tween.Pause();
                }
            }
            return tween;
        }
    }
}
