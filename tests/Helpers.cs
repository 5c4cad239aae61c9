using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using WWClient;
using Xunit;

// Every test class shares the WCF port 6127, so they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WWTests
{
    static class Wait
    {
        /// <summary>Polls pRead until pDone holds, or fails after pSeconds.</summary>
        public static T Until<T>(Func<T> pRead, Func<T, bool> pDone, int pSeconds = 30)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                T value = default(T);
                try { value = pRead(); if (pDone(value)) return value; }
                catch (Exception) when (sw.Elapsed.TotalSeconds < pSeconds) { }
                if (sw.Elapsed.TotalSeconds > pSeconds) throw new TimeoutException("last value: " + value);
                Thread.Sleep(250);
            }
        }
    }

    /// <summary>
    /// WWService as the service manager stand-in starts it (mono-service, beside the tests),
    /// with port.list and an event log folder of the test's own.
    /// </summary>
    class ServiceRun : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string LogDir = Path.Combine(Path.GetTempPath(), "wwtests-log-" + Guid.NewGuid().ToString("N"));
        public readonly ServiceController Controller = ServiceController.GetServices().First(x => x.ServiceName == "WWService");
        public WWComClass Client;

        public ServiceRun(string pPortList)
        {
            Directory.CreateDirectory(LogDir);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + LogDir);
            File.WriteAllText(Path.Combine(Dir, "port.list"), pPortList);
            Controller.Start();
            Client = Wait.Until(() => new WWComClass("http://127.0.0.1:6127/"), c => c.IsActive);
        }

        /// <summary>The text of every entry the service wrote to its event log.</summary>
        public string EventLog()
        {
            return string.Join("\n", Directory.GetFiles(LogDir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public void Stop()
        {
            Controller.Stop();
            Wait.Until(() => { Controller.Refresh(); return Controller.Status; }, s => s == ServiceControllerStatus.Stopped);
            Thread.Sleep(1500); // the stand-in ends the process, and its listeners, once OnStop is done
        }

        public void Dispose()
        {
            Controller.Refresh();
            if (Controller.Status != ServiceControllerStatus.Stopped)
                Stop();
        }
    }

    /// <summary>
    /// The payment terminal stand-in, with its standard input and output in the test's hands.
    /// </summary>
    class TerminalRun : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();
        private int answered;

        public TerminalRun(int pPort, string pIdentifier)
        {
            process = Process.Start(new ProcessStartInfo("mono", "Terminal.exe 127.0.0.1 " + pPort + " " + pIdentifier)
            {
                WorkingDirectory = ServiceRun.Dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Waits for the next sale the terminal shows, runs pWhileShown, answers the sale, and
        /// returns its line.
        /// </summary>
        public string AnswerNextSale(string pAnswer, Action pWhileShown = null)
        {
            string[] sales = Wait.Until(() => { lock (lines) return lines.Where(l => l.StartsWith("Sale ")).ToArray(); }, s => s.Length > answered, 60);
            try
            {
                if (pWhileShown != null)
                    pWhileShown();
            }
            finally { process.StandardInput.WriteLine(pAnswer); }
            return sales[answered++];
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
        }
    }

    /// <summary>One service for the whole collection, listening on 6101 (terminal T6101 connected) and 6102.</summary>
    public class ServiceFixture : IDisposable
    {
        internal readonly ServiceRun Service = new ServiceRun("6101*Desk\n6102*Spare\n");
        internal TerminalRun Terminal;

        public ServiceFixture()
        {
            ConnectTerminal();
        }

        /// <summary>The stand-in ends when its connection closes; a new one takes its place.</summary>
        internal void ConnectTerminal()
        {
            if (Terminal != null)
                Terminal.Dispose();
            Terminal = new TerminalRun(6101, "T6101");
            Wait.Until(() => Service.Client.GetTerminalList(), l => l.Contains("T6101*Desk"));
        }

        public void Dispose()
        {
            Service.Dispose();
            Terminal.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
