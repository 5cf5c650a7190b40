/*
 * Stops, starts and restarts services whose names are read by resource key from
 * ResourcesDepository, with each public method passing a fixed key to one of three private
 * helpers. The helpers report success as a bool, and any exception inside their try blocks is
 * written to the dev log and turned into false. Restart runs the stop helper and then the start
 * helper on the same key.
 */
using System;
using System.ServiceProcess;
using ServiceController = MonoServices.ServiceController;

namespace PeopleCounterFunctions
{
    public static class ServiceManager
    {
        public static bool StopPeopleCounterService()
        {
            return StopMyService("PeopleCounterServiceName");
        }
        public static bool StartPeopleCounterService()
        {
            return StartMyService("PeopleCounterServiceName");
        }
        public static bool RestartPeopleCounterService()
        {
            return RestartMyService("PeopleCounterServiceName");
        }
        public static bool StopQualityControlService()
        {
            return StopMyService("QualityControlServiceName");
        }
        public static bool StopMailDownloaderService()
        {
            return StopMyService("MailDownloaderServiceName");
        }
        public static bool StartMailDownloaderService()
        {
            return StartMyService("MailDownloaderServiceName");
        }
        public static bool RestartMailDownloaderService()
        {
            return RestartMyService("MailDownloaderServiceName");
        }
        private static bool StopMyService(string serviceResName)
        {
            // The name lookup sits outside the try, so an exception thrown by the lookup is not
            // caught or logged here and passes to the caller.
            string serviceName = ResourcesDepository.GetString(serviceResName);
            try
            {
                ServiceController sc = new ServiceController(serviceName);
                // A service that is already stopped or stopping is left alone and counts as
                // success. Otherwise Stop is requested and the call waits up to 10 seconds for
                // Stopped.
                if ((sc.Status != ServiceControllerStatus.Stopped) && (sc.Status != ServiceControllerStatus.StopPending))
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::StopPeopleCounterService " + ex.ToString());
                return false;
            }

            return true;
        }
        private static bool StartMyService(string serviceResName)
        {
            string serviceName = ResourcesDepository.GetString(serviceResName);
            try
            {
                ServiceController sc = new ServiceController(serviceName);
                // Only a stopped or stopping service is started, a stopping one once it has
                // stopped; one that is running, paused or starting returns true without any action.
                if ((sc.Status == ServiceControllerStatus.Stopped) || (sc.Status == ServiceControllerStatus.StopPending))
                {
                    // The wait lets a stop-pending service reach Stopped before Start is called.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
                }
            }

            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::StartPeopleCounterService " + ex.ToString());
                return false;
            }
            return true;
        }
        private static bool RestartMyService(string serviceResName)
        {
            // Start is tried only after the stop helper succeeds. A failure in either gives false,
            // and the failing helper has already logged it.
            if (StopMyService(serviceResName))
                if (StartMyService(serviceResName))
                    return true;

            return false;
        }
    }
}
