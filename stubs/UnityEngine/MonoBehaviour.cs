// Stand-in for the Unity engine (not Unity): scripts, coroutines and their yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, On, Started;
        private List<Coroutine> running = new List<Coroutine>();

        internal void ResetState()
        {
            Awoken = On = Started = false;
            running = new List<Coroutine>();
        }

        /// <summary>
        /// OnDisable, and the coroutines end, as when the object is disabled.
        /// </summary>
        internal void TurnOff()
        {
            if (!On)
                return;
            On = false;
            Engine.Call(this, "OnDisable");
            // Setting Behaviour.enabled to false also comes here, so disabling only the script
            // stops its coroutines, unlike Unity, where they keep running until the object is
            // deactivated or the script is destroyed.
            StopAllCoroutines();
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; it then goes on in the frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            running.Add(coroutine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null)
                return;
            coroutine.Done = true;
            running.Remove(coroutine);
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in running.ToList())
                StopCoroutine(coroutine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeAt;
        private int lastFrame;
        internal bool Done;
        internal bool EndOfFrame => waitingFor is WaitForEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>
        /// A routine that yielded in this frame waits for the next one, except for the end of the
        /// frame.
        /// </summary>
        internal bool Due
        {
            get
            {
                if (Done || owner == null)
                    return false;
                if (EndOfFrame)
                    return true;
                if (lastFrame == Engine.FrameCount)
                    return false;
                return waitingFor switch
                {
                    WaitForSeconds _ => Time.time >= resumeAt,
                    AsyncOperation operation => operation.isDone,
                    Coroutine other => other.Done,
                    _ => true
                };
            }
        }

        internal void Step()
        {
            lastFrame = Engine.FrameCount;
            waitingFor = null;
            while (!Done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    break;
                }
                if (Done)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = top.Current;
                if (waitingFor is WaitForSeconds wait)
                    resumeAt = Time.time + wait.Seconds;
                return;
            }
            Done = true;
        }
    }

    /// <summary>
    /// A scene load under way; it finishes on a later frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private readonly string sceneName;
        private int framesLeft;

        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal AsyncOperation(string sceneName, int frames)
        {
            this.sceneName = sceneName;
            framesLeft = frames;
            Engine.Loads.Add(this);
        }

        internal void Advance()
        {
            if (--framesLeft > 0)
            {
                // Progress holds at a fixed 0.45 on every frame before the last, whereas Unity's
                // rises as the load goes on.
                progress = 0.45f;
                return;
            }
            Engine.Loads.Remove(this);
            Engine.LoadNow(sceneName);
            progress = 1;
            isDone = true;
        }
    }
}
