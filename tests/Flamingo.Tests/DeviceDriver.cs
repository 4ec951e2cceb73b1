using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Flamingo.Tests
{
    /// <summary>
    /// A built program of stubs/ (the server or the device) run as a child process, its output
    /// collected line by line.
    /// </summary>
    public abstract class ChildProcess : IDisposable
    {
        protected readonly Process Process;
        protected readonly List<string> Lines = new List<string>();

        protected ChildProcess(string project, string serverUrl, params string[] arguments)
        {
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
            var root = bin;
            while (!File.Exists(Path.Combine(root.FullName, "Flamingo.slnx")))
                root = root.Parent;
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.ArgumentList.Add(Path.Combine(root.FullName, "stubs", project, "bin", bin.Parent.Name, bin.Name, project + ".dll"));
            foreach (var argument in arguments)
                info.ArgumentList.Add(argument);
            if (serverUrl != null)
                info.Environment["FLAMINGO_SERVER_URL"] = serverUrl;
            Process = Process.Start(info);
            DataReceivedEventHandler collect = (s, e) => { lock (Lines) { Lines.Add(e.Data ?? ""); Monitor.PulseAll(Lines); } };
            Process.OutputDataReceived += collect;
            Process.ErrorDataReceived += collect;
            Process.BeginOutputReadLine();
            Process.BeginErrorReadLine();
        }

        /// <summary>
        /// The index of the first line from <paramref name="from"/> on that matches.
        /// </summary>
        protected int WaitFor(Func<string, bool> match, int from, int timeoutMs = 60000)
        {
            var deadline = Environment.TickCount64 + timeoutMs;
            lock (Lines)
            {
                while (true)
                {
                    for (var i = from; i < Lines.Count; i++)
                        if (match(Lines[i]))
                            return i;
                    var left = deadline - Environment.TickCount64;
                    if (left <= 0 || Process.HasExited)
                        throw new TimeoutException("Not printed; the output was:\n" + string.Join("\n", Lines.Skip(from)));
                    Monitor.Wait(Lines, (int)Math.Min(left, 500));
                }
            }
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill(true);
            Process.Dispose();
        }
    }

    /// <summary>
    /// The backend replacement on a free loopback port.
    /// </summary>
    public sealed class ServerProcess : ChildProcess
    {
        public readonly string Url;
        private int _next;

        public ServerProcess() : this("http://127.0.0.1:" + FreePort())
        {
        }

        private ServerProcess(string url) : base("FlamingoServer", null, "--urls", url)
        {
            Url = url;
            WaitFor(l => l.Contains("Now listening on"), 0);
        }

        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The rest of the next printed line (after those already taken) that starts with the prefix.
        /// </summary>
        public string Next(string prefix)
        {
            var i = WaitFor(l => l.StartsWith(prefix), _next);
            _next = i + 1;
            lock (Lines)
                return Lines[i].Substring(prefix.Length);
        }

        public string SmsCode(string phone)
        {
            return Next("SMS to " + phone + ": ").Trim();
        }

        /// <summary>
        /// Ends the server (as a lost connection to it); Dispose may follow.
        /// </summary>
        public void Stop()
        {
            Process.Kill(true);
            Process.WaitForExit();
        }
    }

    /// <summary>
    /// The device with its data folder, talking to the server; Send gives back the printed screen.
    /// </summary>
    public sealed class DeviceProcess : ChildProcess
    {
        private int _read;

        public DeviceProcess(ServerProcess server, string dataDir) : this(server.Url, dataDir)
        {
        }

        public DeviceProcess(string serverUrl, string dataDir) : base("Device", serverUrl, "--data", dataDir)
        {
        }

        public string Send(string command)
        {
            Process.StandardInput.WriteLine(command);
            Process.StandardInput.Flush();
            var end = WaitFor(l => l == ".", _read);
            lock (Lines)
            {
                var screen = string.Join("\n", Lines.GetRange(_read, end - _read));
                _read = end + 1;
                return screen;
            }
        }

        public void Quit()
        {
            Process.StandardInput.WriteLine("quit");
            Process.StandardInput.Close();
            Process.WaitForExit(30000);
        }
    }
}
