// Stand-in for Unity: the player loop that a host drives one frame at a time, its coroutines, the
// SynchronizationContext that brings await continuations back to the loop while it runs a frame or
// loads a scene, and scene loading.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly LoopContext context = new LoopContext();
        private static bool inFrame;
        private static int? sceneToLoad;

        // Whether any coroutine or await continuation has yet to run.
        public static bool pending => coroutines.Count > 0 || context.busy;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        // Update on each active behaviour, then the coroutines and continuations that are due.
        public static void Frame()
        {
            SynchronizationContext host = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            inFrame = true;
            foreach (GameObject gameObject in GameObject.scene.ToArray())
                if (gameObject && gameObject.activeInHierarchy)
                    foreach (Component component in gameObject.components.ToArray())
                        if (component.awake && component)
                            Call(component, "Update");
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.routine.Current is AsyncOperation operation && !operation.isDone)
                    continue;
                try
                {
                    if (coroutine.owner && coroutine.routine.MoveNext())
                        continue;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                coroutines.Remove(coroutine);
            }
            context.Run();
            Input.EndFrame();
            inFrame = false;
            SynchronizationContext.SetSynchronizationContext(host);
            if (sceneToLoad is int index)
                LoadScene(index);
        }

        // Called during a frame, the scene loads once the frame is over, as in Unity.
        internal static void LoadScene(int index)
        {
            sceneToLoad = inFrame ? index : null;
            if (inFrame)
                return;
            SynchronizationContext host = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (GameObject gameObject in GameObject.scene.ToArray())
                gameObject.Remove();
            coroutines.Clear();
            scenes[index]();
            SynchronizationContext.SetSynchronizationContext(host);
        }

        internal static void Awake(Component component)
        {
            if (component.awake)
                return;
            component.awake = true;
            Call(component, "Awake");
        }

        // Awake and Update are found by name even when private; what they throw is logged.
        private static void Call(Component component, string method)
        {
            if (component is not MonoBehaviour)
                return;
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            private int operations;

            public bool busy => operations > 0 || !queue.IsEmpty;

            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public void Run()
            {
                while (queue.TryDequeue(out var item))
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }
    }

    public class AsyncOperation
    {
        private volatile bool done;

        public bool isDone { get => done; internal set => done = value; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Destroys the scene's objects and builds the scene that the host registered under index.
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.LoadScene(sceneBuildIndex);
    }
}
