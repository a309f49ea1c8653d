// Small working replacement of the DOTween tween library, written from the game's calls: tweens
// advance each frame by Time.deltaTime, linearly, through a component kept across scene loads,
// and read their start value when they start.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal bool relative, begun;
        float elapsed;
        int loops = 1;
        LoopType loopType;

        public Tween SetRelative()
        {
            relative = true;
            return this;
        }

        /// <summary>-1 loops forever; Yoyo runs back on every other loop.</summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public float Duration() => duration;

        /// <summary>Places the tween at a time within one pass.</summary>
        internal abstract void Goto(float time);

        /// <summary>Moves the tween on; false once it has run all its loops.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float total = loops < 0 ? float.MaxValue : duration * loops;
            int loop = duration > 0 ? (int)(Math.Min(elapsed, total) / duration) : 0;
            float time = Math.Min(elapsed, total) - loop * duration;
            if (elapsed >= total)
            {
                loop = loops - 1;
                time = duration;
            }
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - time : time);
            return elapsed < total;
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        Vector3 start, end;

        internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override void Goto(float time)
        {
            if (!begun)
            {
                begun = true;
                start = getter();
                if (relative) end += start;
            }
            setter(Vector3.Lerp(start, end, duration > 0 ? Math.Clamp(time / duration, 0, 1) : 1));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        public Sequence Append(Tween tween)
        {
            lastStart = duration;
            return Insert(duration, tween);
        }

        /// <summary>Runs alongside the tween added last.</summary>
        public Sequence Join(Tween tween) => Insert(lastStart, tween);

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.tweens.Remove(tween);
            items.Add((atPosition, tween));
            duration = Math.Max(duration, atPosition + tween.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (var (at, tween) in items)
                if (time >= at || tween.begun) tween.Goto(time - at);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static Updater updater;

        class Updater : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in tweens.ToArray())
                    if (tweens.Contains(tween) && !tween.Advance(Time.deltaTime)) tweens.Remove(tween);
            }

            void OnDestroy() => tweens.Clear();
        }

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (updater == null)
            {
                updater = new GameObject("[DOTween]").AddComponent<Updater>();
                UnityEngine.Object.DontDestroyOnLoad(updater);
            }
        }

        internal static void Add(Tween tween)
        {
            Init();
            tweens.Add(tween);
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new Tweener(null, getter, setter, endValue, duration);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(endValue, 0, 0), duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => t.position, v => t.position = new Vector3(t.position.x, v.y, t.position.z), new Vector3(0, endValue, 0), duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.rotation.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => t.localScale, v => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z), new Vector3(0, endValue, 0), duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            new Tweener(g, () => new Vector3(g.alpha, 0, 0), v => g.alpha = v.x, new Vector3(endValue, 0, 0), duration);

        public static int DOKill(this Component target) => DOTween.tweens.RemoveAll(t => t.target == (object)target);
    }
}
