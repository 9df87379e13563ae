/*
 * Runs callbacks after a delay in seconds, on a lazily created BTimer GameObject. Invoke and
 * InvokeWithParams queue a Runner holding a countdown. Each frame, Update ticks every queued
 * Runner. A Runner calls its callback once its countdown drops below zero, then removes itself
 * from the shared list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 单场景常驻的计时器
/// </summary>
public class BTimer : MonoBehaviour
{
    private static BTimer instance;

    // 获得单例
    public static BTimer Instance {
        get
        { if (!instance) { GameObject b = new GameObject("BTimer"); instance = b.AddComponent<BTimer>(); } return instance; }
    }
    // 运行计数器
    private List<Runner> runners = new List<Runner>();
    // 无参函数，有参函数的委托
    public delegate void Function();
    public delegate void ParamsFunction(object[] paramers);

    // 调用计数器
    public void Invoke(float daley, Function function)
    {
        // A zero or negative delay (a time already past) runs the callback immediately, before
        // Invoke returns.
        if (daley <= 0)
        {
            function();
        }
        else
        {
            Runner runner = new Runner(this);
            runner.t = daley;
            runner.function = function;
            runners.Add(runner);
        }
    }

    // 调用计数器，有参函数
    public void InvokeWithParams(float daley, ParamsFunction function, params object[] paramers)
    {
        if (daley <= 0)
        {
            function(paramers);
        }
        else
        {
            Runner runner = new Runner(this);
            runner.t = daley;
            runner.paramsFunction = function;
            runner.paramers = paramers;
            runners.Add(runner);
        }
    }

    private void Update()
    {
        // A copy is iterated because a Runner removes itself during its Update and callbacks may
        // queue new Runners, which would break a loop over the live list.
        Runner[] current = runners.ToArray();
        for (int i = 0; i < current.Length; i++) current[i].Update();
    }

    // 计数器内部类
    private class Runner
    {
        public float t;
        public Function function;
        public ParamsFunction paramsFunction;
        public object[] paramers;
        private BTimer bTimer;
        public Runner(BTimer bTimer)
        {
            this.bTimer = bTimer;
        }
        public void Update()
        {
            if (t >= 0)
            {
                t -= Time.deltaTime;               
                // Fires only on a strictly negative value: with t=0.5 and 0.25s frames, t becomes
                // 0.25, then 0, then -0.25, firing on the third frame.
                if (t < 0)
                {
                    //判断是有参函数还是无参函数
                    if (function != null)
                    {
                        function();
                    }
                    if (paramsFunction != null)
                    {
                        paramsFunction(paramers);
                    }
                    bTimer.runners.Remove(this);
                }
            }
        }
    }

}
