// Stands in for the Android main looper that Xamarin.Forms.Platform.Android posts to: here the
// phone's own thread drains the queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The main-thread queue. Whatever the app posts to the main thread (BeginInvokeOnMainThread,
    /// timers, await continuations) waits here until the phone's thread runs it.
    /// </summary>
    public static class MainQueue
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Task> work = new List<Task>();
        static readonly List<Exception> exceptions = new List<Exception>();
        static readonly SynchronizationContext context = new QueueContext();
        static int mainThreadId = -1;
        static int operations;

        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThreadId;

        /// <summary>
        /// The exceptions thrown by app code on the main thread or in tracked work, oldest first.
        /// </summary>
        public static IReadOnlyList<Exception> Exceptions
        {
            get { lock (exceptions) return exceptions.ToArray(); }
        }

        /// <summary>
        /// Nothing is queued and no tracked background work is still running.
        /// </summary>
        public static bool IsIdle
        {
            get
            {
                lock (queue)
                    return queue.Count == 0 && work.All(t => t.IsCompleted);
            }
        }

        /// <summary>
        /// The async void methods (event handlers, OnAppearing) started on the main thread and not
        /// finished yet.
        /// </summary>
        public static int PendingOperations => Volatile.Read(ref operations);

        /// <summary>
        /// Makes the calling thread the main thread, with the main thread's synchronization
        /// context (so awaits in app code come back to the queue). Returns the context it replaced.
        /// </summary>
        public static SynchronizationContext Attach()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            return previous;
        }

        public static void Post(Action action)
        {
            lock (queue)
                queue.Enqueue(action);
        }

        /// <summary>
        /// Background work (a service running off the main thread) that the phone waits for.
        /// </summary>
        public static void Track(Task task)
        {
            lock (queue)
                work.Add(task);
        }

        /// <summary>
        /// Runs what was queued when it was called; returns how many actions ran.
        /// </summary>
        public static int RunPending()
        {
            Action[] actions;
            Task[] done;
            lock (queue)
            {
                actions = queue.ToArray();
                queue.Clear();
                done = work.Where(t => t.IsCompleted).ToArray();
                work.RemoveAll(t => t.IsCompleted);
            }
            foreach (var task in done.Where(t => t.IsFaulted))
                Report(task.Exception.GetBaseException());
            foreach (var action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            return actions.Length;
        }

        /// <summary>
        /// Prints an exception of app code; the phone goes on (a real one would close the app).
        /// </summary>
        public static void Report(Exception e)
        {
            lock (exceptions)
                exceptions.Add(e);
            var lines = e.ToString().Split('\n');
            Console.WriteLine("[exception] " + string.Join("\n", lines.Take(6)).TrimEnd());
        }

        sealed class QueueContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainQueue.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                MainQueue.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
