// Stands in for More Effective Coroutines (MEC): Timing coroutines stepped by the Engine frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle
    {
        internal object co;
    }

    public static class Timing
    {
        public const float WaitForOneFrame = float.NegativeInfinity;
        static readonly List<Co> running = new List<Co>();

        sealed class Co
        {
            public IEnumerator<float> e;
            public float resumeAt;
        }

        /// <summary>Scaled seconds, advanced by Tick.</summary>
        public static float LocalTime { get; private set; }

        public static float WaitForSeconds(float waitTime) => LocalTime + waitTime;

        /// <summary>Runs to the first yield at once; then resumes on the first Tick with LocalTime at or past the yielded value.</summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            var c = new Co { e = coroutine };
            if (coroutine != null && Step(c))
            {
                running.Add(c);
            }
            return new CoroutineHandle { co = c };
        }

        /// <summary>Stops the coroutine of that handle; one already ended or never run is left alone.</summary>
        public static void KillCoroutines(CoroutineHandle handle) => running.Remove(handle.co as Co);

        static bool Step(Co c)
        {
            try
            {
                if (!c.e.MoveNext())
                {
                    return false;
                }
                c.resumeAt = c.e.Current;
                return true;
            }
            catch (Exception x)
            {
                Debug.LogException(x);
                return false;
            }
        }

        /// <summary>Engine.Step: one frame of dt scaled seconds.</summary>
        public static void Tick(float dt)
        {
            LocalTime += dt;
            foreach (var c in running.ToArray())
            {
                if (running.Contains(c) && !(c.resumeAt > LocalTime) && !Step(c))
                {
                    running.Remove(c);
                }
            }
        }

        public static void ResetAll()
        {
            running.Clear();
            LocalTime = 0;
        }
    }
}
