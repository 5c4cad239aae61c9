/*
 * Registers the program as a Windows service that runs under LocalSystem and starts automatically
 * with a delay. After installation it starts the service, opens one debug log file to the users
 * group and launches a companion viewer if one sits next to the installed assembly. Failures are
 * written to Installerror.log in the install folder and are caught rather than passed on.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace WWService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller process;
        private ServiceInstaller service;

        public ProjectInstaller()
        {
            try
            {
                process = new ServiceProcessInstaller();
                process.Account = ServiceAccount.LocalSystem;

                service = new ServiceInstaller();
                service.DisplayName = "Obdalin Worldline Service";
                service.ServiceName = "WWService";
                service.Description = "Obdalin Service to communicate with banksys terminal on TCP/IP Protocols";
                service.StartType = ServiceStartMode.Automatic;                
                service.AfterInstall += Service_AfterInstall;
                service.DelayedAutoStart = true;
                Installers.Add(process);
                Installers.Add(service);
            }
            catch (Exception ex)
            {
                string cError = "";
                // The install folder is everything before the last backslash of assemblyPath; for
                // example, X:\dir\svc.exe gives X:\dir.
                string path = Context.Parameters["assemblyPath"];
                int index = path.Length - 1;
                while (path[index] != '\\')
                    index--;
                string cPath = path.Substring(0, index);
                cError = "-----------------" + ex.Message + "\n\n" + ex.StackTrace + "\n\n";
                // For a type-load failure, each loader exception's message and stack trace are
                // appended after the outer one.
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException ex2 = ex as ReflectionTypeLoadException;
                    Exception[] errors = ex2.LoaderExceptions;
                    foreach (Exception exSub in errors)
                    {
                        cError = cError + "-----------------" + exSub.Message + "\n\n" + exSub.StackTrace + "\n\n";
                    }
                }
                Console.WriteLine(cError);
                File.WriteAllText(cPath + "\\Installerror.log", cError);
            }
        }

        /// <summary>
        /// Runs after the service is registered. The permission step has its own catch, so a
        /// failure there is logged and the viewer launch still runs; any other failure is appended
        /// to Installerror.log and printed.
        /// </summary>
        private void Service_AfterInstall(object sender, InstallEventArgs e)
        {
            string path = Context.Parameters["assemblyPath"];
            int index = path.Length - 1;
            while (path[index] != '\\')
                index--;
            string cPath = path.Substring(0, index);
            try
            {
                // First throws when no service has this name, and the outer catch then logs it.
                ServiceController sc = ServiceController.GetServices().First(x => x.ServiceName == "WWService");
                if (sc != null)
                    sc.Start();
                try
                {
                    // Users may write the client's debug log, and nothing else in this folder of
                    // programs run as LocalSystem.
                    FileInfo dInfo = new FileInfo(cPath + "\\WWClientDebug.txt");
                    // Creates an empty file if none exists, so its access rules can be set.
                    if (!dInfo.Exists) dInfo.Create().Close();
                    FileSecurity dSecurity = dInfo.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule(@"\users",
                                                                    FileSystemRights.Write,
                                                                    AccessControlType.Allow));
                    dSecurity.AddAccessRule(new FileSystemAccessRule(@"\users",
                                                                FileSystemRights.Modify,
                                                                AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                }
                catch (Exception ex) {
                    System.IO.File.AppendAllText(cPath + "\\Installerror.log", "Error to set right for users group on the client debug log : " + ex.Message);
                }

                if (File.Exists(cPath + @"\WWView.exe"))
                    System.Diagnostics.Process.Start(cPath + @"\WWView.exe");
            } catch (Exception ex)
            {                
                System.IO.File.AppendAllText(cPath + "\\Installerror.log", "Error : " + ex.Message);
                Console.WriteLine("AfterInstall : " + ex.Message);
            }
        }
    }
}
