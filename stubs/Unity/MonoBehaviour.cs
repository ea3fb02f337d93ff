// Stand-in for Unity (the game engine): behaviours with engine messages and coroutines, and the frame loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        internal readonly List<Coroutine> Routines = new List<Coroutine>();
        internal bool started;

        /// <summary>The machine this behaviour was created on; its messages run as that machine.</summary>
        internal readonly int machine = Engine.Machine;

        internal override void Send(string message)
        {
            MethodInfo method = Find(GetType(), message);
            if (method == null) return;
            Engine.RunAs(machine, () => method.Invoke(this, null));
        }

        private static MethodInfo Find(Type type, string message)
        {
            if (Messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return Messages[(type, message)] = found;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            Routines.Add(co);
            Engine.RunAs(machine, () => co.Step(this));
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            Routines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Routines) co.done = true;
            Routines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _frames = new Stack<IEnumerator>();
        private float _resumeAt;
        private Coroutine _waitingFor;
        private int _frameYielded = -1;
        internal bool done;

        internal Coroutine(IEnumerator routine) { _frames.Push(routine); }

        internal bool Due => !done && Time.time >= _resumeAt && (_waitingFor == null || _waitingFor.done) && _frameYielded != Time.frameCount;

        /// <summary>Runs the routine up to its next yield: null waits a frame, WaitForSeconds its time, a nested enumerator or coroutine until it ends.</summary>
        internal void Step(MonoBehaviour owner)
        {
            _waitingFor = null;
            while (_frames.Count > 0)
            {
                IEnumerator top = _frames.Peek();
                if (!top.MoveNext()) { _frames.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: _frames.Push(nested); continue;
                    case WaitForSeconds wait: _resumeAt = Time.time + wait.seconds; break;
                    case Coroutine other: _waitingFor = other; break;
                }
                _frameYielded = Time.frameCount;
                return;
            }
            done = true;
            owner.Routines.Remove(this);
        }
    }

    /// <summary>
    /// Stand-in only: the engine's player loop. RunFrame advances Time, calls Update on live behaviours, resumes the
    /// coroutines that are due, calls OnGUI, then destroys what was destroyed during the frame. Machine tells which
    /// machine's code runs now, for one process that holds every machine of a room.
    /// </summary>
    public static class Engine
    {
        public static int Machine { get; set; }

        /// <summary>Runs before each frame's behaviours, e.g. for the network to deliver what it received.</summary>
        public static event Action FrameStarting;

        /// <summary>Runs when Reset starts a new session, for the stand-ins that keep state of their own.</summary>
        public static event Action Resetting;

        public static void RunAs(int machine, Action action)
        {
            int previous = Machine;
            Machine = machine;
            try { action(); }
            finally { Machine = previous; }
        }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            FrameStarting?.Invoke();
            MonoBehaviour[] live = Behaviours();
            foreach (MonoBehaviour b in live.Where(Active))
            {
                if (!b.started) { b.started = true; b.Send("Start"); }
                if (Active(b)) b.Send("Update");
            }
            foreach (MonoBehaviour b in Behaviours().Where(Active))
                foreach (Coroutine co in b.Routines.ToArray())
                    if (Active(b) && co.Due) RunAs(b.machine, () => co.Step(b));
            GUI.Drawn.Clear();
            foreach (MonoBehaviour b in Behaviours().Where(Active)) b.Send("OnGUI");
            while (Object.PendingDestroy.Count > 0)
            {
                Object obj = Object.PendingDestroy[0];
                Object.PendingDestroy.RemoveAt(0);
                Object.DestroyNow(obj);
            }
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds; t += deltaTime) RunFrame(deltaTime);
        }

        /// <summary>Destroys every object and sets the clock, input and scene back, for a new session.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToArray()) if (go.transform.parent == null) Object.DestroyNow(go);
            GameObject.All.Clear();
            Object.PendingDestroy.Clear();
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.LoadScene("SampleScene");
            Machine = 0;
            Resetting?.Invoke();
        }

        private static bool Active(MonoBehaviour b) => b.isActiveAndEnabled;

        private static MonoBehaviour[] Behaviours() => GameObject.All.ToArray().SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToArray();
    }
}
