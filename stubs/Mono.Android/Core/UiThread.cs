// Stand-in for the phone's main (UI) thread and its Looper: one thread, a queue of due work, a SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
    /// <summary>
    /// Unlike Android's main looper, this thread starts on the first post and runs as a background
    /// thread. An exception from posted work is reported through Device.ReportException instead of
    /// ending the process.
    /// </summary>
    public static class UiThread
    {
        static readonly object _lock = new object();
        static readonly List<(long due, long seq, Action action)> _queue = new List<(long, long, Action)>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static Thread _thread;
        static long _seq, _lastWork;
        static bool _busy;
        static int _background;

        static UiThread() => DiagnosticListener.AllListeners.Subscribe(new Network());

        public static bool IsCurrent => Thread.CurrentThread == _thread;

        public static void Post(Action action) => PostDelayed(action, 0);

        public static void PostDelayed(Action action, long ms)
        {
            lock (_lock)
            {
                if (_thread == null)
                {
                    _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    _thread.Start();
                }
                var item = (_clock.ElapsedMilliseconds + Math.Max(0, ms), _seq++, action);
                var i = _queue.FindIndex(q => q.due > item.Item1);
                _queue.Insert(i < 0 ? _queue.Count : i, item);
                Monitor.PulseAll(_lock);
            }
        }

        public static void Send(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void WaitIdle()
        {
            var deadline = _clock.ElapsedMilliseconds + 30000;
            while (_clock.ElapsedMilliseconds < deadline)
            {
                bool idle;
                lock (_lock)
                    idle = !_busy && _background == 0 && !_queue.Exists(q => q.due < deadline)
                        && _clock.ElapsedMilliseconds - _lastWork >= 500;
                if (idle && !PoolBusy() && !Dialogs.ProgressShowing) return;
                Thread.Sleep(20);
            }
        }

        static bool PoolBusy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var free, out _);
            return max - free > (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0) || ThreadPool.PendingWorkItemCount > 0;
        }

        internal static void BackgroundStarted() { lock (_lock) _background++; }

        internal static void BackgroundEnded() { lock (_lock) { _background--; _lastWork = _clock.ElapsedMilliseconds; } }

        // The phone's network: a request in flight keeps the app busy, since the app's own threads wait for its answer.
        sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith("HttpRequestOut.Start")) BackgroundStarted();
                else if (e.Key.EndsWith("HttpRequestOut.Stop")) BackgroundEnded();
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (_queue.Count == 0 || _queue[0].due > _clock.ElapsedMilliseconds)
                        Monitor.Wait(_lock, _queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, _queue[0].due - _clock.ElapsedMilliseconds));
                    action = _queue[0].action;
                    _queue.RemoveAt(0);
                    _busy = true;
                }
                try { action(); }
                catch (Exception e) { Device.ReportException(e); }
                finally { lock (_lock) { _busy = false; _lastWork = _clock.ElapsedMilliseconds; } }
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => UiThread.Send(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
