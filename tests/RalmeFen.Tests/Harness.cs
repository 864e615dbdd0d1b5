// Test helpers: the replacement server and the app on the phone stand-in, each in a process of its own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RalmeFen.Tests
{
    /// <summary>
    /// Starts the server program on a free loopback port and keeps every line it prints, so tests
    /// can wait for its log messages.
    /// </summary>
    public sealed class Api : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public string Url { get; }

        public Api()
        {
            // Port 0 lets the system choose a free port. The listener is stopped right away so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _process = Launch("Server.dll", new Dictionary<string, string> { ["DALLEVIA_API"] = Url });
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            _process.BeginOutputReadLine();
            // Blocks until the server reports it is listening, for up to the default 20 seconds,
            // and throws TimeoutException otherwise.
            WaitFor("listening on");
        }

        public static Process Launch(string dll, Dictionary<string, string> env)
        {
            // Runs the dll with dotnet from the test output folder, adding the given variables to
            // the inherited environment. Stderr is read and dropped so the child does not stall on
            // a full pipe.
            var info = new ProcessStartInfo("dotnet", dll)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var pair in env)
                info.Environment[pair.Key] = pair.Value;
            var process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>The first line the server printed that holds the text, waiting for it.</summary>
        public string WaitFor(string text, int seconds = 20)
        {
            // Polls every 50 ms and returns the latest matching line. Lines printed before the
            // call count too, so waiting for text an earlier step already produced returns at
            // once.
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                lock (_lines)
                {
                    var line = _lines.LastOrDefault(l => l.Contains(text));
                    if (line != null)
                        return line;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("server printed no line with " + text);
        }

        public void Dispose()
        {
            try { _process.Kill(true); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>
    /// Runs the app as a device process tied to one Api. Commands go in on stdin, and the printed
    /// lines queue up for Do to read.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly Process _process;
        private readonly BlockingQueue _output = new BlockingQueue();
        private int _mark;

        /// <summary>
        /// Defaults to a new temp folder. Passing an existing one lets a second device reuse what
        /// the first one saved.
        /// </summary>
        public string Home { get; } = Directory.CreateTempSubdirectory("phone").FullName;
        public string Started { get; }

        public Phone(Api api, string home = null)
        {
            Home = home ?? Home;
            _process = Api.Launch("Device.dll", new Dictionary<string, string> { ["DALLEVIA_API"] = api.Url, ["HOME"] = Home });
            _process.OutputDataReceived += (s, e) => _output.Add(e.Data);
            _process.BeginOutputReadLine();
            // With no commands, Do sends only the marker, so this collects what the app printed on
            // launch.
            Started = Do();
        }

        /// <summary>Signs the seeded client in by phone on the login screen.</summary>
        public string SignIn() => Do("type etEnterData 9161234567", "type password Cargo2024", "tap signIn");

        /// <summary>Sends the commands and gives all the device printed for them.</summary>
        public string Do(params string[] commands)
        {
            // Each call ends with a numbered marker line, and everything read before the device
            // echoes it belongs to these commands. A null line, which the output event gives when
            // the stream ends, also ends the call. Sixty seconds without output throws.
            var mark = "#" + (++_mark);
            foreach (var command in commands)
                _process.StandardInput.WriteLine(command);
            _process.StandardInput.WriteLine(mark);
            var lines = new List<string>();
            while (true)
            {
                var line = _output.Take(TimeSpan.FromSeconds(60));
                if (line == null || line.Trim() == mark)
                    return string.Join("\n", lines);
                lines.Add(line);
            }
        }

        public void Dispose()
        {
            try { _process.Kill(true); } catch (InvalidOperationException) { }
        }

        private sealed class BlockingQueue
        {
            private readonly Queue<string> _queue = new Queue<string>();

            public void Add(string line)
            {
                lock (_queue) { _queue.Enqueue(line); Monitor.PulseAll(_queue); }
            }

            /// <summary>
            /// The deadline is fixed before waiting and the remaining time is recomputed on each
            /// wake, so repeated pulses cannot stretch the wait. Monitor.Wait returning false means
            /// the time ran out.
            /// </summary>
            public string Take(TimeSpan wait)
            {
                lock (_queue)
                {
                    var until = DateTime.Now + wait;
                    while (_queue.Count == 0)
                        if (!Monitor.Wait(_queue, until - DateTime.Now > TimeSpan.Zero ? until - DateTime.Now : TimeSpan.Zero))
                            throw new TimeoutException("the device printed nothing more");
                    return _queue.Dequeue();
                }
            }
        }
    }
}
