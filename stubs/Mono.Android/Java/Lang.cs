// Stand-in for Java.Lang (Mono.Android): Object, Thread and the exceptions the app catches.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        internal object DeviceValue;
        public IntPtr Handle => IntPtr.Zero;
        public static implicit operator Object(bool value) => new Object { DeviceValue = value };
        public override string ToString() => DeviceValue?.ToString() ?? base.ToString();
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Thread : Object
    {
        readonly Action _action;
        public Thread(Action action) { _action = action; }
        public Thread(IRunnable runnable) { _action = runnable.Run; }

        /// <summary>
        /// Runs on a .NET background thread that UiThread counts as busy until it ends. Like the UI
        /// thread, an exception is reported through Device.ReportException instead of ending the
        /// process as Java would.
        /// </summary>
        public void Start()
        {
            Phone.UiThread.BackgroundStarted();
            new System.Threading.Thread(() =>
            {
                try { _action(); }
                catch (System.Exception e) { Phone.Device.ReportException(e); }
                finally { Phone.UiThread.BackgroundEnded(); }
            }) { IsBackground = true }.Start();
        }

        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public void PrintStackTrace() => Console.Error.WriteLine(this);
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException() { }
        public ClassCastException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}
