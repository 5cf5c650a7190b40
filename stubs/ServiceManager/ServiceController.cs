// Stand-in for Windows' service manager (System.ServiceProcess.ServiceController), which Linux does
// not have and Mono's ServiceController cannot reach. It controls the services this project runs
// under mono-service: a service named N is N.exe in the program folder, started with
// "mono-service -l:/tmp/N.lock -d:<program folder> N.exe" (as the README starts it); it runs while
// its lock file names a live process of it that has set up its stop signal (SIGTERM), and stopping
// it sends that process SIGTERM, on which mono-service stops the service and removes the lock file.
// A lock file left by a service that ended otherwise is removed before a start (mono-service
// refuses to start while its lock file exists).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace MonoServices
{
    public class ServiceController
    {
        readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), serviceName + ".lock"); }
        }

        string ProgramFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The id of the service's running process, or 0.
        /// </summary>
        int RunningProcessId()
        {
            int pid;
            try
            {
                if (!int.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
                    return 0;
                string commandLine = File.ReadAllText("/proc/" + pid + "/cmdline");
                return commandLine.Contains(serviceName + ".exe") ? pid : 0;
            }
            catch (IOException) { return 0; }
            catch (UnauthorizedAccessException) { return 0; }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                int pid = RunningProcessId();
                if (pid == 0)
                    return ServiceControllerStatus.Stopped;
                try
                {
                    // SigCgt is the hexadecimal mask of the signals the process catches; bit 14 is SIGTERM.
                    string caught = File.ReadAllLines("/proc/" + pid + "/status").First(l => l.StartsWith("SigCgt:")).Substring(7).Trim();
                    return (Convert.ToUInt64(caught, 16) & (1UL << 14)) != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.StartPending;
                }
                catch (IOException) { return ServiceControllerStatus.Stopped; }
            }
        }

        public void Start()
        {
            if (!File.Exists(Path.Combine(ProgramFolder, serviceName + ".exe")))
                throw new InvalidOperationException("Cannot open " + serviceName + " service: " + serviceName + ".exe is not in " + ProgramFolder);
            if (RunningProcessId() == 0)
                File.Delete(LockFile);
            ProcessStartInfo info = new ProcessStartInfo("mono-service", "-l:" + LockFile + " -d:" + ProgramFolder + " " + serviceName + ".exe");
            info.UseShellExecute = false;
            info.WorkingDirectory = ProgramFolder;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process starter = Process.Start(info))
                starter.WaitForExit();
        }

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int signal);

        public void Stop()
        {
            int pid = RunningProcessId();
            if (pid == 0 || kill(pid, 15) != 0)
                throw new InvalidOperationException("Cannot stop " + serviceName + " service: it is not running.");
        }

        /// <summary>
        /// Throws System.ServiceProcess.TimeoutException when the status is not reached in time.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }
    }
}
