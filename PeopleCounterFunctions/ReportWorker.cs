/*
 * Gathers report settings from the XML configuration and uses them to deliver outgoing report
 * files and to schedule checks for incoming ones. ReportParameters holds one cached copy of the
 * settings, loaded lazily by ReloadReportParametersIfNeeded and shared by every static
 * ReportWorker method. SendEmailAndCopyReport copies reports to a shared folder on the caller's
 * thread, then starts a thread running SendEmailMethod to mail them. WaitForEmailThread joins that
 * thread, so it may only be called after a report was sent. MailboxParameters separately loads the
 * incoming mailbox settings and counts messages over POP3.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using PopEngine;

namespace PeopleCounterFunctions
{
    public class InOutPass
    {
        public int ingoing;
        public int outgoing;
    }

    /// <summary>
    /// Cached copy of the outgoing and incoming report settings. The constructor values are
    /// placeholders used only until the first reload, since paramsValid starts false.
    /// </summary>
    class ReportParameters
    {
        public ReportParameters()
        {
            this.emailEnabled = false;
            this.sharedEnabled = false;
            this.from = "";
            this.to = "";
            this.smtpServer = "";
            this.authentication = false;
            this.enableSSL = false;
            this.smtpUsername = "";
            this.smtpPassword = "";
            this.numberOfAttemptsOut = 0;

            this.checkEmail = false;
            this.sharedFolderIn = "";
            this.popServer = "";
            this.numberOfAttemptsIn = 10;
            this.popTimeout = 60;
            this.popUsername = "";
            this.popPassword = "";
            this.popSecureConnection = false;
            this.popCheckInterval = 24;
            this.popCheckManually = false;

            // A single midnight entry gives both time lists a non-empty default.
            XmlFunctions.HourMinute hm = new XmlFunctions.HourMinute();
            hm.hour = 0; hm.minute = 0;

            this.popManualCheckTimes = new XmlFunctions.HourMinute[1];
            this.popManualCheckTimes[0] = hm;
            this.sharedFolderOut = "";
            this.sharedFolderIn = "";
            this.manualReportTimes = false;
            this.sendOldData = false;
            this.intervalHours = 24;
            this.reportTimes = new XmlFunctions.HourMinute[1];
            this.reportTimes[0] = hm;
            this.paramsValid = false;
        }

        /// <summary>
        /// Set only at the very end of ReloadReportParameters, so a reload that throws partway
        /// leaves it false and the next ReloadReportParametersIfNeeded call tries again.
        /// </summary>
        public bool paramsValid;
        public bool emailEnabled;
        public bool sharedEnabled;
        public String from;
        public String to;
        public String smtpServer;
        public Boolean authentication;
        public Boolean enableSSL;
        public String smtpUsername;
        public String smtpPassword;
        public int numberOfAttemptsOut;
        public String sharedFolderOut;
        public bool manualReportTimes;
        public bool sendOldData;
        public int intervalHours;
        public XmlFunctions.HourMinute[] reportTimes;

        public bool checkEmail;
        public String sharedFolderIn;
        public String popServer;
        public int numberOfAttemptsIn;
        public int popTimeout;
        public String popUsername;
        public String popPassword;
        public bool popSecureConnection;
        public int popCheckInterval;
        public bool popCheckManually;
        public XmlFunctions.HourMinute[] popManualCheckTimes;
    }

    public class ReportWorker
    {
        /// <summary>
        /// Shared by every static method and filled in place rather than replaced, so readers see
        /// the fields change one at a time during a reload.
        /// </summary>
        private static readonly ReportParameters reportParams = new ReportParameters();
        private static int numberOfReportThreads = 0;    //this variable counts number of report threads, which are currently working.
        /// <summary>
        /// Holds only the most recently started mail thread; WaitForEmailThread joins that one and
        /// throws if none was ever started.
        /// </summary>
        private static Thread emailThread = null;

        /// <summary>
        /// Reads every report setting from fixed XML paths. Convert.ToBoolean and Convert.ToInt32
        /// turn a null value into false or 0, but text that does not parse throws to the caller
        /// before paramsValid is set.
        /// </summary>
        private static void ReloadReportParameters()
        {
            reportParams.emailEnabled = Convert.ToBoolean(XmlFunctions.GetXMLParameter(ResourcesDepository.GetString("EmailEnabled")));
            reportParams.sharedEnabled = Convert.ToBoolean(XmlFunctions.GetXMLParameter(ResourcesDepository.GetString("SharedEnabled")));
            reportParams.from = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/From");
            reportParams.to = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/To");
            reportParams.smtpServer = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/SMTPServer");
            reportParams.authentication = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Authentication"));
            reportParams.enableSSL = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/EnableSSL"));
            reportParams.smtpUsername = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Username");
            reportParams.smtpPassword = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Password");
            reportParams.numberOfAttemptsOut = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/NumberOfAttempts"));
            reportParams.sharedFolderOut = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Shared/Folder");
            reportParams.manualReportTimes = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/ReportTimes/ManualSetting"));
            reportParams.sendOldData = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/ReportTimes/SendOldData"));
            reportParams.intervalHours = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/ReportTimes/IntervalHours"));
            reportParams.reportTimes = XmlFunctions.ConvertStringToArrayOfTimes(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/ReportTimes/TimeList"));
            reportParams.checkEmail = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Enabled"));
            reportParams.sharedFolderIn = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Shared/Folder");
            reportParams.popServer = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer");
            reportParams.numberOfAttemptsIn = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/NumberOfAttempts"));
            reportParams.popTimeout = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Timeout"));
            reportParams.popUsername = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Username");
            reportParams.popPassword = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Password");
            reportParams.popSecureConnection = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/SecureConnection"));
            reportParams.popCheckInterval = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/IntervalHours"));
            reportParams.popCheckManually = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting"));
            reportParams.popManualCheckTimes = XmlFunctions.ConvertStringToArrayOfTimes(XmlFunctions.GetXMLParameter("TimeList"));
            
            reportParams.paramsValid = true;
        }

        private static int GetInt32FromRegistry(string keyPathName, string valueName)
        {
            object registryVal = null;
            int result = -1;

            registryVal = Microsoft.Win32.Registry.GetValue(ResourcesDepository.GetString(keyPathName), valueName, "-1");
            if (registryVal != null)
                result = Convert.ToInt32(registryVal);
            else
                result = -1;

            return result;
        }

        /// <summary>
        /// Copies each report into the outgoing shared folder, overwriting any file of the same
        /// name. The loop count comes from the number of entrances, not from the array, so
        /// reportPath needs at least that many entries; any exception from indexing or copying is
        /// logged and gives false.
        /// </summary>
        private static bool CopyReportToSharedFolder(string[] reportPath)
        {
            string workingDir;
            bool success;
            int iReport;
            string reportName = null;
            string destinationPath = null;
            int numberOfReports = 0;

            try
            {
                numberOfReports = Utilities.GetNumberOfEntrances();
                workingDir = reportParams.sharedFolderOut;

                // CreateDirectory leaves an existing folder as it is, so repeated runs need no
                // separate check.
                if (numberOfReports > 0)  // з передачей в сеть. Нет report-ов - ничего не делать.
                    Directory.CreateDirectory(workingDir);

                for (iReport = 0; iReport < numberOfReports; ++iReport)
                {
                    reportName = XmlFunctions.GetFilename(reportPath[iReport]);
                    // The target path is the folder with a trailing separator plus the source file
                    // name, e.g. folder C:\out and report D:\tmp\day.csv give C:\out\day.csv.
                    destinationPath = XmlFunctions.AddLastSlashToFolderPath(workingDir);  //add slash in the end of string
                    destinationPath += reportName;   //add file name in the end of string

                    //copy from reportPath[iReport] to workingDir
                    File.Copy(reportPath[iReport], destinationPath, true);                    //copy file to destination directory
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in Utilities::CopyReportToSharedFolder " + e.Message);
                success = false;
                return success;
            }
            success = true;

            return success;
        }

        private static bool RemoveReportsFromSendFolder(string[] reportPaths)
        {
            int i, failures;
            bool success;
            int numberOfReports;
            System.Exception exDelete = null;
            success = true;
            try
            {
                numberOfReports = reportPaths.Length;
                i = 0; failures = 0;
                while (i < numberOfReports)
                {
                    try
                    {
                        File.Delete(reportPaths[i]);
                        i += 1;
                    }
                    catch (Exception e)
                    {
                        exDelete = e;
                        success = false;
                        Thread.Sleep(100);
                        failures += 1;
                        if (failures > numberOfReports * 5) throw exDelete;
                    }
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in Utilities::RemoveReportsFromSendFolder " + e.Message);
                return false;
            }
            return success;
        }

        private static bool NeedToAddIntervalToReport()
        {
            return true;
        }

        /// <summary>
        /// Loads settings only while the cache is unmarked; nothing shown sets paramsValid back to
        /// false, so the settings are read from XML once per process.
        /// </summary>
        public static void ReloadReportParametersIfNeeded()
        {
            if (!reportParams.paramsValid)
                ReloadReportParameters();
        }

        /// <summary>
        /// Thread entry point: args must be an object array whose first element is the string array
        /// of report paths. Mails all reports as attachments of one message, with the first
        /// report's file name as the subject, and logs success or failure with its time record.
        /// </summary>
        public static void SendEmailMethod(object args)
        {
            string[] reportPaths;
            string to, subject, body;
            Object[] par = (object[])args;
            reportPaths = (string[])par[0];

            ReloadReportParametersIfNeeded();

            if (reportParams.emailEnabled && (reportPaths.Length > 0))
            {
                // The recipient is read from XML again here, not from the cached settings, so an
                // edited address is used without a reload.
                to = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/To");
                subject = XmlFunctions.GetFilename(reportPaths[0]);
                body = "Please see the attachment.";

                if (EmailWorker.SendEmail(to, subject, body, reportPaths))
                    Log.UpdateDevLog(LoggingRecord.EMAIL_TIME);
                else
                {
                    Log.UpdateDevLog(LoggingRecord.EMAIL_FAILED_TIME);
                }
            }

            // Lowers the count raised in SendEmailAndCopyReport whether or not mail was enabled or
            // sent. The greater-than-zero test keeps it from going negative when this method is
            // started on its own.
            if (numberOfReportThreads > 0)
                Interlocked.Decrement(ref numberOfReportThreads);
        }

        /// <summary>
        /// Runs the shared-folder copy synchronously, then returns while mailing continues on a new
        /// thread. Each call counts one report job and replaces emailThread with its own thread.
        /// </summary>
        public static void SendEmailAndCopyReport(object reportPath, ValueType curTime, ValueType finishTime)
        {
            Interlocked.Increment(ref numberOfReportThreads);
            ReloadReportParametersIfNeeded();
            string[] reportPaths = (string[])reportPath;

            // The outcome of the copy goes to the admin log as a success or failure record.
            if (reportParams.sharedEnabled)
                Log.UpdateAdmLog(CopyReportToSharedFolder(reportPaths) ? LoggingRecord.SHARED_FOLDER_REPORT_TIME : LoggingRecord.SHARED_FOLDER_REPORT_FAILED_TIME);

            // SendEmailMethod mails the reports when e-mail is enabled and ends the report thread counted above.
            emailThread = new Thread(SendEmailMethod);
            emailThread.Start(new object[] { reportPaths });
        }

        public static void WaitForEmailThread()
        {
            emailThread.Join();
        }

        /// <summary>
        /// MinValue means no check has been recorded, so the interval test in
        /// IsItTimeToReceiveReports passes on its first call.
        /// </summary>
        private static DateTime lastReportCheckTime = DateTime.MinValue;
        /// <summary>
        /// Starts true so the first call is judged by the schedule rather than treated as an
        /// unfinished check.
        /// </summary>
        private static bool lastReportCheckFinished = true;

        /// <summary>
        /// Records when incoming reports were last checked; finished is false while the check runs.
        /// </summary>
        public static void SetLastReportCheckTime(DateTime checkTime, bool finished)
        {
            lastReportCheckTime = checkTime;
            lastReportCheckFinished = finished;
        }

        /// <summary>
        /// True when a check did not finish, or, with manual times set, when one of today's times
        /// has passed since the last check, otherwise when the interval hours have passed since it.
        /// </summary>
        public static bool IsItTimeToReceiveReports()
        {
            ReloadReportParametersIfNeeded();

            // An unfinished previous check is retried at once, whatever the schedule.
            if (!lastReportCheckFinished)
                return true;

            DateTime now = DateTime.Now;
            if (reportParams.popCheckManually)
            {
                // In manual mode, an absent time list means no check is ever due.
                if (reportParams.popManualCheckTimes == null)
                    return false;
                foreach (XmlFunctions.HourMinute checkTime in reportParams.popManualCheckTimes)
                {
                    // Each hour-minute entry is placed on today's date. With entries 08:00 and
                    // 18:00, a last check yesterday at 19:00 and now at 09:00, the 08:00 entry
                    // lies between them and returns true. Once the check is recorded at 09:00,
                    // neither entry qualifies until 18:00.
                    DateTime time = now.Date.AddHours(checkTime.hour).AddMinutes(checkTime.minute);
                    if (time > lastReportCheckTime && time <= now)
                        return true;
                }
                return false;
            }

            // With an interval of 24 and a last check at 09:00 yesterday, this turns true at 09:00
            // today; an interval of 0 makes it true on every call.
            return now - lastReportCheckTime >= TimeSpan.FromHours(reportParams.popCheckInterval);
        }

        /// <summary>
        /// Read from XML on every access rather than from the cached settings.
        /// </summary>
        public static bool DoNeed2RevieveReports
        {
            get
            {
                return Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Enabled"));
            }
        }

        /// <summary>
        /// Returns the cached value, which stays at the constructor's false until some other call
        /// has loaded the settings.
        /// </summary>
        public static bool DoNeed2DownloadEmails
        {
            get
            {
                return reportParams.checkEmail;
            }
        }
    };

    /// <summary>
    /// Incoming mailbox settings loaded independently of ReportWorker's cache, so each
    /// LoadParameters call reads the current XML.
    /// </summary>
    public class MailboxParameters
    {
        public string popServer;
        public string username;
        public string password;
        public bool secureConnection;
        public int numberOfAttempts;
        public int timeout;
        public string reportFolder;

        /// <summary>
        /// Builds a fresh instance from the incoming-report XML paths; the folder gets a trailing
        /// separator so a file name can be appended directly. Boolean or number text that does not
        /// parse throws to the caller.
        /// </summary>
        public static MailboxParameters LoadParameters()
        {
            MailboxParameters result = new MailboxParameters();
            result.popServer = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer");
            result.username = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Username");
            result.password = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Password");
            result.secureConnection = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/SecureConnection"));
            result.numberOfAttempts = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/NumberOfAttempts"));
            result.timeout = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Timeout"));
            result.reportFolder = XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Shared/Folder");
            result.reportFolder = XmlFunctions.AddLastSlashToFolderPath(result.reportFolder);
            return result;
        }

        /// <summary>
        /// Only used by LoadParameters, which overwrites every field, so the attempt and timeout
        /// defaults here are replaced by the XML values.
        /// </summary>
        private MailboxParameters()
        {
            popServer = null;
            username = null;
            password = null;
            secureConnection = false;
            numberOfAttempts = 10;
            timeout = 60;
            reportFolder = null;
        }

        /// <summary>
        /// MarshalAs marshals the bool as a single byte for callers outside managed code. Attempts
        /// and timeout take the same defaults as the private constructor, and reportFolder stays
        /// null.
        /// </summary>
        public MailboxParameters(string _popServer, string _username, string _password, [MarshalAs(UnmanagedType.I1)] bool _secureConnection)
        {
            popServer = _popServer;
            username = _username;
            password = _password;
            secureConnection = _secureConnection;
            numberOfAttempts = 10;
            timeout = 60;
            reportFolder = null;
        }

        /// <summary>
        /// Opens a POP3 session, lists the messages and returns their count. Returns 0 when the
        /// server gives no list, or -1 after logging any failure. The finally block disconnects
        /// whenever a connection object was created, including when listing fails.
        /// </summary>
        public int GetNumberOfMails()
        {
            PopHandler connection = null;
            string[] list = null;
            int popPort;
            connection = null;
            {
                try
                {
                    //Create a POP session with the POP3 server
                    popPort = secureConnection ? 995 : 110;
                    // 995 and 110 are the standard POP3 ports for implicit TLS and plain
                    // connections, chosen by secureConnection.
                    connection = new PopHandler(popServer, popPort, username, password, secureConnection, timeout);
                    //Get the email list 
                    list = connection.GetList();
                    return (list != null) ? list.Length : 0;
                }
                catch (Exception e)
                {
                    Log.UpdateDevLog("Error in Utilities::CheckEmailSettings " + e.Message);
                    return -1;
                }
                finally
                {
                    if (connection != null) connection.Disconnect();
                }
            }
        }
    }
}
