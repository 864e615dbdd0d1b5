// Stand-in for the phone itself: the activity stack (ActivityManager), the launcher's commands, the output.
using System;
using System.Collections.Generic;
using StackTrace = System.Diagnostics.StackTrace;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Firebase.Iid;
using Firebase.Messaging;

namespace Phone
{
    public static class Device
    {
        static readonly object _printLock = new object();
        static readonly List<Activity> _stack = new List<Activity>();
        static readonly List<(Context from, Intent intent, int requestCode)> _starts = new List<(Context, Intent, int)>();
        static readonly Dictionary<Type, Android.App.Service> _services = new Dictionary<Type, Android.App.Service>();
        static string _dataDir;
        static Activity _resumed;
        static bool _settlePosted;

        public static TextWriter Out { get; set; } = Console.Out;
        public static Assembly App { get; private set; }
        public static bool Closed { get; private set; }

        public static string DataDir
        {
            get => _dataDir ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
            set => _dataDir = value;
        }

        public static Activity Top { get { lock (_stack) return _stack.LastOrDefault(); } }

        public static IReadOnlyList<Activity> Activities { get { lock (_stack) return _stack.ToList(); } }

        public static void Print(string line)
        {
            lock (_printLock)
            {
                Out.WriteLine(line);
                Out.Flush();
            }
        }

        public static void Start(Assembly app)
        {
            var culture = new CultureInfo("ru-RU");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            if (Console.Out == Out) Console.SetOut(Console.Error);
            App = app;
            Closed = false;
            lock (_stack) { _stack.Clear(); _starts.Clear(); }
            _resumed = null;
            Directory.CreateDirectory(DataDir);
            ResourceTable.Load(app);
            var main = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && ActivityAttribute.Of(t)?.MainLauncher == true)
                ?? throw new InvalidOperationException("no activity with MainLauncher = true");
            UiThread.Post(() => StartActivity(Application.Context, new Intent(Application.Context, main), -1));
            UiThread.WaitIdle();
        }

        public static void Run(TextReader input)
        {
            string line;
            while (!Closed && (line = input.ReadLine()) != null)
                if (line.StartsWith("#")) Print(line); // a comment: echoed, so a script can tell where a command's output ends
                else if (!string.IsNullOrWhiteSpace(line)) Execute(line.Trim());
        }

        public static void Execute(string commandLine)
        {
            var space = commandLine.IndexOf(' ');
            var verb = space < 0 ? commandLine : commandLine.Substring(0, space);
            var rest = space < 0 ? "" : commandLine.Substring(space + 1).Trim();
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                UiThread.Send(() => Command(verb, rest, args));
            }
            catch (Exception e)
            {
                if (AppFrame(e) != null) ReportException(e); else Print("error: " + e.Message);
            }
            UiThread.WaitIdle();
        }

        static void Command(string verb, string rest, string[] args)
        {
            var top = Top;
            switch (verb)
            {
                case "back":
                    if (top == null) throw new InvalidOperationException("the app is closed");
                    if (!Dialogs.Back()) top.OnBackPressed();
                    break;
                case "start":
                    var type = App.GetTypes().FirstOrDefault(t => t.Name == rest && typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract)
                        ?? throw new InvalidOperationException("no activity " + rest);
                    Closed = false;
                    StartActivity(Application.Context, new Intent(Application.Context, type), -1);
                    break;
                case "quit":
                    lock (_stack) foreach (var a in _stack) a.IsFinishing = true;
                    Settle();
                    break;
                case "push":
                    var parts = rest.Split('|');
                    var data = new Dictionary<string, string> { ["title"] = parts[0], ["body"] = parts.Length > 1 ? parts[1] : "" };
                    if (parts.Length > 2 && parts[2] != "") data["webhookUrl"] = parts[2];
                    Service<FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT")
                        .OnMessageReceived(new RemoteMessage(new RemoteMessage.Notification(data["title"], data["body"]), data));
                    break;
                case "token":
                    FirebaseInstanceId.DeviceRenew();
                    Service<FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT").OnTokenRefresh();
                    break;
                case "notification":
                    var shown = NotificationManager.Instance.Shown;
                    if (shown.Count == 0) throw new InvalidOperationException("no notification");
                    var n = shown[^1].notification;
                    if (n.AutoCancel) shown.RemoveAt(shown.Count - 1);
                    if (n.ContentIntent != null)
                    {
                        Closed = false;
                        StartActivity(Application.Context, n.ContentIntent.Intent, -1);
                    }
                    break;
                case "offline":
                case "online":
                    Xamarin.Essentials.Connectivity.DeviceSet(verb == "online");
                    break;
                case "screen":
                    if (top == null) throw new InvalidOperationException("the app is closed");
                    Screen.Print(top);
                    break;
                default:
                    if (top == null) throw new InvalidOperationException("the app is closed");
                    if (!ViewCommands.Execute(top, verb, args)) throw new InvalidOperationException("unknown command " + verb);
                    break;
            }
        }

        static T Service<T>(string action) where T : Android.App.Service
        {
            var type = App.GetTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                ?? throw new InvalidOperationException("no service for " + action);
            // The service is created without any OnCreate call and is kept for later commands,
            // unlike Android, which runs the service lifecycle.
            if (!_services.TryGetValue(type, out var service)) _services[type] = service = (Android.App.Service)Activator.CreateInstance(type);
            return (T)service;
        }

        public static void ReportException(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            var frame = AppFrame(e);
            Print($"exception: {e.GetType().FullName}: {e.Message}" + (frame == null ? "" : $" (at {frame})"));
        }

        static string AppFrame(Exception e)
        {
            foreach (var f in new StackTrace(e).GetFrames())
            {
                var m = f.GetMethod();
                var t = m?.DeclaringType;
                if (t == null || App == null || t.Assembly != App) continue;
                var name = m.Name;
                if (t.Name.StartsWith("<") && t.DeclaringType != null)
                {
                    name = t.Name.Substring(1, Math.Max(0, t.Name.IndexOf('>') - 1));
                    t = t.DeclaringType;
                }
                return t.FullName + "." + name;
            }
            return null;
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            // An intent without a component is only printed here; Android would resolve it through
            // intent filters or throw ActivityNotFoundException.
            if (intent.Component == null)
            {
                Print("intent: " + intent);
                return;
            }
            lock (_stack) _starts.Add((from, intent, requestCode));
            Settle();
        }

        internal static void FinishAffinity(Activity activity)
        {
            lock (_stack)
            {
                var i = _stack.IndexOf(activity);
                for (var k = 0; k <= i; k++) _stack[k].IsFinishing = true;
                activity.IsFinishing = true;
            }
            Settle();
        }

        internal static void Settle()
        {
            if (_settlePosted) return;
            _settlePosted = true;
            UiThread.Post(DoSettle);
        }

        static void DoSettle()
        {
            _settlePosted = false;
            while (true)
            {
                while (true)
                {
                    (Context from, Intent intent, int requestCode) start;
                    lock (_stack)
                    {
                        if (_starts.Count == 0) break;
                        start = _starts[0];
                        _starts.RemoveAt(0);
                    }
                    Launch(start.from, start.intent, start.requestCode);
                }
                List<Activity> finishing;
                lock (_stack)
                {
                    var top = _stack.LastOrDefault();
                    foreach (var a in _stack)
                        if (a != top && (ActivityAttribute.Of(a.GetType())?.NoHistory == true || a.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) == true))
                            a.IsFinishing = true;
                    finishing = _stack.Where(a => a.IsFinishing).ToList();
                }
                // Finishing activities are paused, stopped and destroyed here, before the activity
                // below resumes. Android instead resumes the next activity first and stops and
                // destroys the finished one afterwards.
                foreach (var a in finishing)
                {
                    if (a == _resumed) { _resumed = null; a.DeviceResumed = false; Call(a.DevicePause); }
                    if (a.DeviceCaller != null && a.DeviceRequestCode >= 0)
                        a.DeviceCaller.DevicePendingResults.Add((a.DeviceRequestCode, a.DeviceResultCode, a.DeviceResultData));
                    lock (_stack) _stack.Remove(a);
                    if (a.DeviceStarted) { a.DeviceStarted = false; Call(a.DeviceStop); }
                    a.IsDestroyed = true;
                    if (a.DeviceCreated) Call(a.DeviceDestroy);
                }
                var next = Top;
                if (next == null)
                {
                    if (!Closed && finishing.Count > 0) { Closed = true; Print("closed"); }
                    return;
                }
                if (next == _resumed) return;
                var previous = _resumed;
                _resumed = null;
                if (previous != null) { previous.DeviceResumed = false; Call(previous.DevicePause); }
                if (!next.DeviceCreated) { next.DeviceCreated = true; Call(next.DeviceCreate); }
                if (!next.IsFinishing)
                {
                    if (!next.DeviceStarted)
                    {
                        if (next.DeviceWasStopped) Call(next.DeviceRestart);
                        next.DeviceStarted = true;
                        Call(next.DeviceStart);
                    }
                    foreach (var r in next.DevicePendingResults.ToList()) Call(() => next.DeviceResult(r.requestCode, r.resultCode, r.data));
                    next.DevicePendingResults.Clear();
                    _resumed = next;
                    next.DeviceResumed = true;
                    Call(next.DeviceResume);
                    if (next.DeviceOptionsMenu == null) Call(next.DeviceBuildMenu); // later only on InvalidateOptionsMenu
                    Print("activity: " + next.GetType().Name);
                }
                if (previous != null && !previous.IsDestroyed && previous.DeviceStarted)
                {
                    previous.DeviceStarted = false;
                    previous.DeviceWasStopped = true;
                    Call(previous.DeviceStop);
                }
                lock (_stack) if (_starts.Count == 0 && !_stack.Any(a => a.IsFinishing)) return;
            }
        }

        static void Call(Action lifecycle)
        {
            // Exceptions from lifecycle callbacks are printed and swallowed, so the app keeps
            // running, whereas on Android an uncaught exception in a callback crashes the process.
            try { lifecycle(); }
            catch (Exception e) { ReportException(e); }
        }

        static void Launch(Context from, Intent intent, int requestCode)
        {
            var type = intent.Component;
            var flags = intent.Flags;
            var mode = ActivityAttribute.Of(type)?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            Activity existing;
            lock (_stack)
            {
                if (flags.HasFlag(ActivityFlags.ClearTask) && flags.HasFlag(ActivityFlags.NewTask))
                    foreach (var a in _stack) a.IsFinishing = true;
                existing = _stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                // Only ClearTop or SingleTask reuse an existing instance. A SingleTop launch mode
                // or flag on its own still creates a new activity, whereas Android hands the
                // intent to OnNewIntent when that activity is already on top.
                if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || mode == Android.Content.PM.LaunchMode.SingleTask))
                {
                    foreach (var a in _stack.Skip(_stack.IndexOf(existing) + 1)) a.IsFinishing = true;
                    if (mode == Android.Content.PM.LaunchMode.Multiple && !flags.HasFlag(ActivityFlags.SingleTop)) existing.IsFinishing = true;
                    else
                    {
                        _stack.Remove(existing);
                        _stack.Add(existing);
                    }
                }
                else existing = null;
            }
            if (existing != null && !existing.IsFinishing)
            {
                if (existing == _resumed) { _resumed = null; existing.DeviceResumed = false; Call(existing.DevicePause); }
                Call(() => existing.DeviceNewIntent(intent));
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (requestCode >= 0 && from is Activity caller) { activity.DeviceCaller = caller; activity.DeviceRequestCode = requestCode; }
            lock (_stack) _stack.Add(activity);
        }
    }
}
