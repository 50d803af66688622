using System.Collections.Generic;
using UnityEngine;

namespace ElraLix.Tweens
{
    /// <summary>
    /// Moves, turns and scales game objects over time. A tween takes its start value when its delay
    /// has passed, so tweens queued one after another chain. All tweens advance every frame in game
    /// time.
    /// </summary>
    public class TweenManager : Singleton<TweenManager>
    {
        private enum TweenKind
        {
            Move,
            Rotation,
            Scale
        }

        private class Tween
        {
            public TweenKind Kind;
            public EaseFunction.EaseFunc Ease;
            public GameObject Target;
            public Vector3 From;
            public Vector3 To;
            public Quaternion FromRotation;
            public Quaternion ToRotation;
            public bool IsLocal;
            public float Duration;
            public float Delay;
            public float Elapsed;
            public bool Started;
        }

        /// <summary>
        /// Calls the manager once a frame.
        /// </summary>
        private class TweenRunner : MonoBehaviour
        {
            private void Update()
            {
                Instance.UpdateTweens(Time.deltaTime);
            }
        }

        private readonly List<Tween> tweens = new List<Tween>();
        private GameObject runner;

        public void DoMoveTween(EaseFunction.EaseFunc ease, GameObject target, Vector3 position, float duration, float delay = 0f)
        {
            Add(new Tween { Kind = TweenKind.Move, Ease = ease, Target = target, To = position, Duration = duration, Delay = delay });
        }

        /// <summary>
        /// isLocal turns the object's local rotation instead of its world rotation.
        /// </summary>
        public void DoRotationTween(EaseFunction.EaseFunc ease, GameObject target, Quaternion rotation, float duration, float delay = 0f, bool isLocal = false)
        {
            Add(new Tween { Kind = TweenKind.Rotation, Ease = ease, Target = target, ToRotation = rotation, Duration = duration, Delay = delay, IsLocal = isLocal });
        }

        public void DoScaleTween(EaseFunction.EaseFunc ease, GameObject target, Vector3 scale, float duration, float delay = 0f)
        {
            Add(new Tween { Kind = TweenKind.Scale, Ease = ease, Target = target, To = scale, Duration = duration, Delay = delay });
        }

        /// <summary>
        /// Drops the object's tweens where they are, running or still waiting.
        /// </summary>
        public void ClearTweens(GameObject target)
        {
            tweens.RemoveAll(tween => tween.Target == target);
        }

        /// <summary>
        /// The runner object is made with the first tween, and again if it was destroyed.
        /// </summary>
        private void Add(Tween tween)
        {
            if (runner == null)
            {
                runner = new GameObject("TweenManager");
                Object.DontDestroyOnLoad(runner);
                runner.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        private void UpdateTweens(float dt)
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween tween = tweens[i];
                if (tween.Target == null)
                {
                    tweens.RemoveAt(i--);
                    continue;
                }

                tween.Elapsed += dt;
                if (tween.Elapsed < tween.Delay)
                {
                    continue;
                }

                Transform tr = tween.Target.transform;
                if (!tween.Started)
                {
                    tween.Started = true;
                    tween.From = tween.Kind == TweenKind.Move ? tr.position : tr.localScale;
                    tween.FromRotation = tween.IsLocal ? tr.localRotation : tr.rotation;
                }

                float t = tween.Duration > 0f ? Mathf.Clamp01((tween.Elapsed - tween.Delay) / tween.Duration) : 1f;
                float eased = tween.Ease(t);
                if (tween.Kind == TweenKind.Move)
                {
                    tr.position = Vector3.LerpUnclamped(tween.From, tween.To, eased);
                }
                else if (tween.Kind == TweenKind.Scale)
                {
                    tr.localScale = Vector3.LerpUnclamped(tween.From, tween.To, eased);
                }
                else if (tween.IsLocal)
                {
                    tr.localRotation = Quaternion.Slerp(tween.FromRotation, tween.ToRotation, eased);
                }
                else
                {
                    tr.rotation = Quaternion.Slerp(tween.FromRotation, tween.ToRotation, eased);
                }

                if (t >= 1f)
                {
                    tweens.RemoveAt(i--);
                }
            }
        }
    }
}
