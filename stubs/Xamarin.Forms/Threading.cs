// Stand-in replacement for Xamarin.Forms: Forms.Init (starts the app's main thread, a single-threaded
// SynchronizationContext), Device (platform, main-thread posting) and MessagingCenter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init() => MainThread.Start();
    }

    public static class Device
    {
        public const string Android = "Android";
        /// <summary>
        /// The platform is fixed at Android here, so OnPlatform and any RuntimePlatform check
        /// always take the Android branch. Xamarin.Forms reports the platform the app is actually
        /// running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainThread.Post(() =>
            {
                try { action(); tcs.SetResult(null); }
                catch (Exception ex) { tcs.SetException(ex); }
            });
            return tcs.Task;
        }
    }

    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type SenderType;
            public Delegate Strong;            // a callback that does not belong to the subscriber itself
            public WeakReference Target;       // ... or the subscriber's own method, held weakly
            public MethodInfo Method;
        }

        static readonly List<Subscription> subscriptions = new List<Subscription>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            var s = new Subscription { Subscriber = new WeakReference(subscriber), Message = message, SenderType = typeof(TSender) };
            if (ReferenceEquals(callback.Target, subscriber)) { s.Target = new WeakReference(callback.Target); s.Method = callback.Method; }
            else s.Strong = callback;
            lock (subscriptions) subscriptions.Add(s);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            List<Subscription> list;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                list = subscriptions.Where(s => s.Message == message && s.SenderType == typeof(TSender)).ToList();
            }
            foreach (var s in list)
            {
                if (!s.Subscriber.IsAlive) continue;
                var callback = s.Strong as Action<TSender>;
                if (callback == null)
                {
                    var target = s.Target.Target;
                    if (target == null) continue;
                    callback = (Action<TSender>)Delegate.CreateDelegate(typeof(Action<TSender>), target, s.Method);
                }
                callback(sender);
            }
        }
    }

    // The app's main thread: one thread draining a queue, with its SynchronizationContext, plus what is needed to
    // tell when the app has gone idle (queued work, async void handlers, threads and HTTP requests it started).
    static class MainThread
    {
        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke<object>(() => { d(state); return null; });
            public override void OperationStarted() { Interlocked.Increment(ref operations); Touch(); }
            public override void OperationCompleted() { Interlocked.Decrement(ref operations); Touch(); }
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class HttpWatch : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref httpRequests);
                else if (e.EventName == "RequestStop")
                {
                    int v;
                    do { v = Volatile.Read(ref httpRequests); } while (v > 0 && Interlocked.CompareExchange(ref httpRequests, v - 1, v) != v);
                }
                Touch();
            }
        }

        static readonly object gate = new object();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly UiContext context = new UiContext();
        static readonly List<Exception> unhandled = new List<Exception>();
        static Thread thread;
        static HttpWatch httpWatch;
        static int pending, operations, flows, httpRequests;
        static long lastActivity = Stopwatch.GetTimestamp();

        // Code that flows from the main thread carries this value; a notification tells when another thread starts or
        // stops running such code (a thread it started, a Task.Run, a continuation of an await it made).
        static readonly AsyncLocal<object> flow = new AsyncLocal<object>(a =>
        {
            if (!a.ThreadContextChanged || Thread.CurrentThread == thread) return;
            if (a.PreviousValue == null && a.CurrentValue != null) Interlocked.Increment(ref flows);
            else if (a.PreviousValue != null && a.CurrentValue == null) Interlocked.Decrement(ref flows);
            Touch();
        });

        public static bool IsInvokeRequired => thread != null && Thread.CurrentThread != thread;
        public static SynchronizationContext Context => context;

        public static void Start()
        {
            lock (gate)
            {
                if (thread != null) return;
                httpWatch = new HttpWatch();
                thread = new Thread(Loop) { IsBackground = true, Name = "Forms main thread" };
                using (ExecutionContext.SuppressFlow()) thread.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            flow.Value = new object();
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception ex) { Report(ex); }
                finally { Interlocked.Decrement(ref pending); Touch(); }
            }
        }

        static void Touch() => Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());

        static void Enqueue(Action work)
        {
            Start();
            Interlocked.Increment(ref pending);
            Touch();
            queue.Add(work);
        }

        public static void Post(Action action) => Enqueue(action);

        public static T Invoke<T>(Func<T> func)
        {
            Start();
            if (!IsInvokeRequired) return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>
        /// Exceptions that escape work on the main thread are logged and stored here, the loop
        /// carries on, and ThrowUnhandled later rethrows the first one wrapped in an
        /// InvalidOperationException. In a running Xamarin.Forms app, an exception left unhandled
        /// on the UI thread would end the process instead.
        /// </summary>
        public static void Report(Exception ex)
        {
            lock (unhandled) unhandled.Add(ex);
            Console.Error.WriteLine("Unhandled exception on the app's main thread: " + ex);
        }

        public static void ClearUnhandled() { lock (unhandled) unhandled.Clear(); }

        public static void ThrowUnhandled()
        {
            Exception first;
            lock (unhandled)
            {
                if (unhandled.Count == 0) return;
                first = unhandled[0];
                unhandled.Clear();
            }
            throw new InvalidOperationException("The app threw on its main thread: " + first.Message, first);
        }

        public static TimeSpan Quiet = TimeSpan.FromMilliseconds(50);

        public static void WaitIdle(TimeSpan timeout)
        {
            if (thread == null) return;
            if (!IsInvokeRequired) throw new InvalidOperationException("WaitIdle cannot be called on the app's main thread.");
            var watch = Stopwatch.StartNew();
            var quietTicks = (long)(Quiet.TotalSeconds * Stopwatch.Frequency);
            while (true)
            {
                bool busy = Volatile.Read(ref pending) > 0 || Volatile.Read(ref operations) > 0
                            || Volatile.Read(ref flows) > 0 || Volatile.Read(ref httpRequests) > 0;
                if (!busy && Stopwatch.GetTimestamp() - Interlocked.Read(ref lastActivity) >= quietTicks) break;
                if (watch.Elapsed > timeout)
                    throw new TimeoutException($"The app did not become idle within {timeout.TotalSeconds:0} s " +
                        $"(queued work {pending}, async handlers {operations}, background threads {flows}, HTTP requests {httpRequests}).");
                Thread.Sleep(2);
            }
            ThrowUnhandled();
        }
    }
}
