/*
 * Runs scale, alpha, position, parabola and shake animations from one static list of tween records
 * that a hidden, persistent Driver advances every frame. Each timed method captures the current
 * value and hands Play a closure mapping eased progress to the property; Play first removes any
 * tween of the same kind on that transform. The instant overloads only stop that tween and set the
 * value. Each frame the driver adds elapsed time, waits out delays, applies the eased fraction,
 * and finally applies 1, drops the record and calls its handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 补间动画：缩放、透明度、移动、抛物线、抖动
/// 不带时间的方法立即设置；带时间的方法从当前值过渡到目标值，结束时调用一次 EndHandler。
/// 同一物体上同类补间只保留最新的一个。
/// </summary>
public static class BTween
{
    /// <summary>
    /// Chooses the curve in Ease; Alpha and Parabola always use Linear, while Scale and Move take
    /// one from the caller.
    /// </summary>
    public enum EaseType
    {
        Linear,
        BackEaseIn,
        BackEaseOut,
        BounceEaseOut,
        ElasticEaseOut,
        ExpoEaseIn,
        ExpoEaseOut,
    }

    public delegate void EndHandler();

    /// <summary>
    /// A transform holds at most one running tween per kind, so a Parabola, being a Move, replaces
    /// a running Move and the reverse.
    /// </summary>
    private enum Kind
    {
        Scale,
        Alpha,
        Move,
        Shake,
    }

    private class Tween
    {
        public Transform trans;
        public Kind kind;
        public float time;
        /// <summary>
        /// Starts at minus the delay, so a 0.5 s delay leaves the tween idle until this climbs past
        /// 0.
        /// </summary>
        public float elapsed;
        public EaseType easeType;
        public EndHandler endHandler;
        public System.Action<float> apply;
        /// <summary>
        /// Rest position, used only by Shake.
        /// </summary>
        public Vector3 origin;
    }

    /// <summary>
    /// Shared across scenes since the driver survives loads; Play keeps at most one entry per
    /// transform and kind.
    /// </summary>
    private static List<Tween> tweens = new List<Tween>();
    private static Driver driver;

    #region 缩放

    public static void Scale(Transform trans, Vector3 to)
    {
        // Keeps a running scale tween from overwriting this value next frame.
        Stop(trans, Kind.Scale);
        trans.localScale = to;
    }

    public static void Scale(Transform trans, Vector3 to, float time)
    {
        Scale(trans, to, time, EaseType.Linear, null);
    }

    public static void Scale(Transform trans, Vector3 to, float time, EaseType easeType)
    {
        Scale(trans, to, time, easeType, null);
    }

    public static void Scale(Transform trans, Vector3 to, float time, EndHandler endHandler)
    {
        Scale(trans, to, time, EaseType.Linear, endHandler);
    }

    public static void Scale(Transform trans, Vector3 to, float time, EaseType easeType, EndHandler endHandler)
    {
        // Read now, so a tween replacing a half-done one starts where that one left the object.
        Vector3 from = trans.localScale;
        Play(trans, Kind.Scale, time, 0, easeType, endHandler, t => trans.localScale = from + (to - from) * t);
    }

    #endregion

    #region 透明度

    /// <summary>
    /// 设置物体及子物体上所有 UI 图形的透明度
    /// </summary>
    public static void Alpha(Transform trans, float alpha)
    {
        Stop(trans, Kind.Alpha);
        Graphic[] graphics = trans.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < graphics.Length; i++)
        {
            SetAlpha(graphics[i], alpha);
        }
    }

    public static void Alpha(Transform trans, float alpha, float time)
    {
        // Graphics and their alphas are captured now, so children added later are not faded; each
        // fades from its own alpha, e.g. 0.2 and 0.8 fading to 0 over 1 s sit at 0.1 and 0.4
        // halfway.
        Graphic[] graphics = trans.GetComponentsInChildren<Graphic>();
        float[] from = new float[graphics.Length];
        for (int i = 0; i < graphics.Length; i++)
        {
            from[i] = graphics[i].color.a;
        }
        Play(trans, Kind.Alpha, time, 0, EaseType.Linear, null, t =>
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                // Skips graphics destroyed since the tween began.
                if (graphics[i])
                {
                    SetAlpha(graphics[i], from[i] + (alpha - from[i]) * t);
                }
            }
        });
    }

    private static void SetAlpha(Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    #endregion

    #region 移动

    /// <summary>
    /// isWorld 为 true 时设置世界坐标，否则设置本地坐标
    /// </summary>
    public static void Move(Transform trans, Vector3 to, bool isWorld)
    {
        Stop(trans, Kind.Move);
        SetPosition(trans, to, isWorld);
    }

    public static void Move(Transform trans, Vector3 to, float time, bool isWorld, EaseType easeType)
    {
        Vector3 from = isWorld ? trans.position : trans.localPosition;
        Play(trans, Kind.Move, time, 0, easeType, null, t => SetPosition(trans, from + (to - from) * t, isWorld));
    }

    /// <summary>
    /// 以 speed（每秒距离）沿抛物线移动到 to，最高点比直线高出 height，delay 秒后开始
    /// </summary>
    public static void Parabola(Transform trans, Vector3 to, float speed, float height, bool isWorld, float delay, EndHandler endHandler)
    {
        Vector3 from = isWorld ? trans.position : trans.localPosition;
        // Duration follows distance: 10 units at speed 5 take 2 s; a zero or negative speed gives
        // 0, so with no delay the move lands at once and the handler runs before this method
        // returns.
        float time = speed > 0 ? Vector3.Distance(from, to) / speed : 0;
        // The lift 4·h·t·(1−t) is 0 at both ends and h at t = 0.5, above the straight line from
        // start to end.
        Play(trans, Kind.Move, time, delay, EaseType.Linear, endHandler, t =>
            SetPosition(trans, from + (to - from) * t + Vector3.up * (4 * height * t * (1 - t)), isWorld));
    }

    /// <summary>
    /// 在本地坐标上抖动 time 秒，幅度 strength 逐渐减小，结束时回到原位
    /// </summary>
    public static void Shake(Transform trans, float strength, float time)
    {
        // A shake started during another one keeps the first one's rest position.
        Tween running = Find(trans, Kind.Shake);
        // Read before Play stops the running shake; otherwise a second shake would take the
        // displaced position as its rest point.
        Vector3 origin = running != null ? running.origin : trans.localPosition;
        Tween tween = Play(trans, Kind.Shake, time, 0, EaseType.Linear, null, t =>
        {
            // Amplitude shrinks linearly: strength 0.2 at t = 0.5 gives offsets within ±0.1 on x
            // and y.
            float range = strength * (1 - t);
            trans.localPosition = origin + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0);
        });
        // Null when time is 0: apply(1) already ran with zero range, leaving the object at origin.
        if (tween != null)
        {
            tween.origin = origin;
        }
    }

    private static void SetPosition(Transform trans, Vector3 position, bool isWorld)
    {
        if (isWorld)
        {
            trans.position = position;
        }
        else
        {
            trans.localPosition = position;
        }
    }

    #endregion

    #region 驱动

    private static Tween Find(Transform trans, Kind kind)
    {
        for (int i = 0; i < tweens.Count; i++)
        {
            if (tweens[i].trans == trans && tweens[i].kind == kind)
            {
                return tweens[i];
            }
        }
        return null;
    }

    private static void Stop(Transform trans, Kind kind)
    {
        Tween running = Find(trans, kind);
        if (running != null)
        {
            tweens.Remove(running);
        }
    }

    /// <summary>
    /// Returns the running tween, or null when it was done at once (no time and no delay).
    /// </summary>
    private static Tween Play(Transform trans, Kind kind, float time, float delay, EaseType easeType, EndHandler endHandler, System.Action<float> apply)
    {
        // The replaced tween is simply dropped, so its handler is never called.
        Stop(trans, kind);
        if (time <= 0 && delay <= 0)
        {
            apply(1);
            if (endHandler != null)
            {
                endHandler();
            }
            return null;
        }

        Tween tween = new Tween();
        tween.trans = trans;
        tween.kind = kind;
        tween.time = time;
        tween.elapsed = -delay;
        tween.easeType = easeType;
        tween.endHandler = endHandler;
        tween.apply = apply;
        tweens.Add(tween);

        // Made on the first timed tween; if it is destroyed, the next timed Play creates a new
        // one.
        if (!driver)
        {
            GameObject o = new GameObject("BTween");
            Object.DontDestroyOnLoad(o);
            driver = o.AddComponent<Driver>();
        }
        return tween;
    }

    private static float Ease(EaseType easeType, float t)
    {
        const float s = 1.70158f;
        switch (easeType)
        {
            case EaseType.BackEaseIn:
                // Dips below 0 before rising: t = 0.5 gives about −0.088.
                return t * t * ((s + 1) * t - s);
            case EaseType.BackEaseOut:
                t -= 1;
                // Mirror of BackEaseIn, overshooting past 1 before settling at 1.
                return t * t * ((s + 1) * t + s) + 1;
            case EaseType.BounceEaseOut:
                // Four parabolic arcs, each touching 1 at its end since 7.5625 is 2.75 squared; at
                // t = 1 the last gives 0.984375 + 0.015625.
                if (t < 1 / 2.75f)
                {
                    return 7.5625f * t * t;
                }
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
            case EaseType.ElasticEaseOut:
                // Starts at 0 (sin(−π/2) + 1 at t = 0) and swings around 1 with shrinking
                // amplitude.
                return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
            case EaseType.ExpoEaseIn:
                // The formula gives about 0.001 at t = 0, so 0 is returned exactly there;
                // ExpoEaseOut does the same for 1 at t = 1.
                return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
            case EaseType.ExpoEaseOut:
                return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            default:
                return t;
        }
    }

    /// <summary>
    /// 跨场景常驻，每帧推进所有补间（不受 Time.timeScale 影响，暂停时界面动画照常）
    /// </summary>
    private class Driver : MonoBehaviour
    {
        void Update()
        {
            float deltaTime = Time.unscaledDeltaTime;
            // A copy, because end handlers may start or stop tweens.
            Tween[] current = tweens.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                Tween tween = current[i];
                // Skips tweens removed earlier this frame by a handler or by Play replacing them.
                if (!tweens.Contains(tween))
                {
                    continue;
                }
                // The target was destroyed: the tween ends without its handler.
                if (!tween.trans)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                if (tween.elapsed < 0)
                {
                    continue;
                }
                if (tween.elapsed < tween.time)
                {
                    // The fraction stays in [0, 1): time 2 s and elapsed 0.5 s pass 0.25 to the
                    // curve.
                    tween.apply(Ease(tween.easeType, tween.elapsed / tween.time));
                    continue;
                }
                // Removed before the handler runs, so the handler can start a new tween of the
                // same kind on the same object.
                tween.apply(1);
                tweens.Remove(tween);
                if (tween.endHandler != null)
                {
                    tween.endHandler();
                }
            }
        }
    }

    #endregion
}
