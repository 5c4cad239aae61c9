// STAND-IN for the Windows service control manager, which Mono does not provide on Linux (its
// ServiceController throws NotImplementedException). WWView builds against it when not on Windows.
// A service is installed when services.list, beside this assembly, names it in a line
// "ServiceName*DisplayName*exe" (the exe relative to that folder). It runs under mono-service with
// the lock file "<exe>.lock", which holds its PID while it runs: start it so by hand to have it
// seen, as the README says.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4 }

    public class ServiceController
    {
        /// <summary>
        /// mono-service writes its lock file before OnStart runs; the manager reports Running only
        /// once OnStart has returned, so a younger lock file reads as StartPending.
        /// </summary>
        private static readonly TimeSpan StartTime = TimeSpan.FromSeconds(3);

        private readonly string exe;
        private ServiceControllerStatus? status;

        private ServiceController(string pName, string pDisplayName, string pExe)
        {
            ServiceName = pName;
            DisplayName = pDisplayName;
            exe = pExe;
        }

        public string ServiceName { get; private set; }
        public string DisplayName { get; private set; }

        private string LockFile { get { return exe + ".lock"; } }

        /// <summary>Read once, then again only after Refresh.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (status == null)
                    status = ReadStatus();
                return status.Value;
            }
        }

        public static ServiceController[] GetServices()
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(ServiceController).Assembly.CodeBase).LocalPath);
            List<ServiceController> services = new List<ServiceController>();
            foreach (string line in File.ReadAllLines(Path.Combine(folder, "services.list")))
            {
                string[] fields = line.Split('*');
                if (fields.Length == 3)
                    services.Add(new ServiceController(fields[0], fields[1], Path.Combine(folder, fields[2])));
            }
            return services.ToArray();
        }

        public void Refresh()
        {
            status = null;
        }

        public void Start()
        {
            Process.Start(new ProcessStartInfo("mono-service", "-l:\"" + LockFile + "\" \"" + exe + "\"") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// SIGTERM makes mono-service call OnStop and remove its lock file; the service's own
        /// threads outlive that, so the process is ended once the lock file is gone.
        /// </summary>
        public void Stop()
        {
            int pid = ReadPid();
            if (pid == 0)
                return;
            Signal("TERM", pid);
            new Thread(() =>
            {
                for (int i = 0; i < 600 && File.Exists(LockFile); i++)
                    Thread.Sleep(100);
                Signal("KILL", pid);
            }) { IsBackground = true }.Start();
        }

        private ServiceControllerStatus ReadStatus()
        {
            if (ReadPid() == 0)
                return ServiceControllerStatus.Stopped;
            return DateTime.Now - File.GetLastWriteTime(LockFile) < StartTime ? ServiceControllerStatus.StartPending : ServiceControllerStatus.Running;
        }

        /// <summary>The PID in the lock file when that process is alive, else 0.</summary>
        private int ReadPid()
        {
            int pid;
            try
            {
                if (!int.TryParse(File.ReadAllText(LockFile).Trim(), out pid) || !Directory.Exists("/proc/" + pid))
                    return 0;
            }
            catch (IOException) { return 0; }
            return pid;
        }

        private static void Signal(string pSignal, int pPid)
        {
            Process.Start(new ProcessStartInfo("kill", "-" + pSignal + " " + pPid) { UseShellExecute = false }).WaitForExit();
        }
    }
}
