// Stands in for Android's main (UI) thread and its looper: one thread that runs the app's work items in order,
// with a SynchronizationContext so awaits in UI code come back to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The device's main thread. Work posted to it runs one item at a time; an exception thrown by the app's code
    /// is recorded as a crash report rather than stopping the thread.
    /// </summary>
    internal sealed class MainLooper : SynchronizationContext
    {
        public static readonly MainLooper Instance = new MainLooper();

        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending;

        MainLooper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>
        /// True when no work item is queued or running.
        /// </summary>
        public bool IsIdle => Volatile.Read(ref pending) == 0;

        /// <summary>
        /// The app's unhandled exceptions, newest last.
        /// </summary>
        public ConcurrentQueue<Exception> Crashes { get; } = new ConcurrentQueue<Exception>();

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the function on the main thread and returns its result; its exception is thrown to the caller.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Crashes.Enqueue(ex);
                    Console.Error.WriteLine("E/AndroidRuntime: " + ex);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }
    }

    /// <summary>
    /// Counts the app's HTTP requests in flight (from the HttpClient diagnostics), so the screen knows when the
    /// app is still waiting for an answer.
    /// </summary>
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static IDisposable subscription;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
