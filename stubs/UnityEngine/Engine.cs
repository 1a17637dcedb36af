// Stand-in for the Unity engine's player loop, the host's side of it: frames, time, coroutines and
// scene loads. Engine.Frame and Engine.LoadScene are the calls that the host (example/, tests) makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> World = new List<GameObject>();
        internal static readonly HashSet<GameObject> Kept = new HashSet<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int frame;

        /// <summary>
        /// Advances one frame by deltaTime: the time, then Start (first frame only) and Update of every
        /// live behaviour, then the coroutines whose wait is over.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frame++;
            var live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var behaviour in live)
                if (!behaviour.destroyed && started.Add(behaviour))
                    Send(behaviour, "Start");
            foreach (var behaviour in live)
                if (!behaviour.destroyed)
                    Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (Time.time >= coroutine.resumeAt && coroutine.frame < frame)
                    Step(coroutine);
        }

        /// <summary>A scene load: destroys every world object that DontDestroyOnLoad did not keep.</summary>
        public static void LoadScene()
        {
            foreach (var g in World.Where(g => !Kept.Contains(g.transform.root.gameObject)).ToList())
                Object.Destroy(g);
        }

        internal static void Add(GameObject g)
        {
            World.Add(g);
            g.components.ForEach(c => Send(c, "Awake"));
        }

        /// <summary>Calls the message by name, as the engine does; what it throws is logged.</summary>
        internal static void Send(Component target, string message)
        {
            for (var t = target.GetType(); t != typeof(Component); t = t.BaseType)
            {
                var method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs to the next yield; ends with its owner, its last step, or what it throws.</summary>
        static void Step(Coroutine coroutine)
        {
            bool more = false;
            try { more = !coroutine.owner.destroyed && coroutine.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); }
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeAt = Time.time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            coroutine.frame = frame;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }
}
