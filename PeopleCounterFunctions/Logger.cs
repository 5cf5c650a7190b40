using System;
using System.IO;
using System.Threading;
using System.Text;

namespace PeopleCounterFunctions
{
    /// <summary>
    /// The numeric values are fixed and must stay as they are. This type's code never uses them; it
    /// selects a message by name.
    /// </summary>
    public enum LoggingRecord // Please, do not change the numbers in this list!
    {
        START_TIME = 0,                     // 0
        STOP_TIME = 1,                      // 1
        EMAIL_TIME = 2,                     // 2
        EMAIL_FAILED_TIME = 3,              // 3
        SHARED_FOLDER_REPORT_TIME = 4,      // 4
        SHARED_FOLDER_REPORT_FAILED_TIME = 5,//5
        CURRENT_TIME = 6,                    // 6
        NO_EDGES = 7,                       // 7
        YES_EDGES = 8,                      // 8
        NO_COUNTING = 9,                    // 9
        YES_COUNTING = 10,                  // 10
        SERVICE_STOPPED_INCORRECTLY = 11,   // 11
        SETTINGS_CHANGED_BY_CONFIGURE = 12, // 12
        SETTINGS_CHANGED_BY_CALIBRATOR = 13,// 13
        CONNECTION_LOST = 14,               // 14
        CONNECTION_ESTABLISHED = 15         // 15
    }

    public enum LoggerType
    {
        ADMINISTRATOR_LOG,      // 0
        DEVELOPER_LOG           // 1
    }

    public partial class Logger
    {        
        /// <summary>
        /// This is fixed in the constructor. It decides both the file name and whether text goes to
        /// the encrypted or the plain writer.
        /// </summary>
        private LoggerType m_LoggerType;
        private string m_LogFileName;
        private object m_LogLock;
        /// <summary>
        /// This is set only for the administrator log. It stays null for the developer log.
        /// </summary>
        Blowfish_NET.BlowfishSimple m_Cryptor;

        /// <summary>
        /// Constructor receives what type of log is required - administrator or developer.
        /// </summary>
        public Logger(LoggerType type)
        {
            // Resource strings below are looked up in the culture set for this thread, so the
            // culture is fixed before any GetString call.
            CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);

            m_LoggerType = type;
            // Only the administrator log gets a cipher. Any other type falls through to the
            // developer branch.
            if (m_LoggerType == LoggerType.ADMINISTRATOR_LOG)
            {
                m_Cryptor = new Blowfish_NET.BlowfishSimple("YOUR_BLOWFISH_KEY");
                m_LogFileName = ResourcesDepository.GetString("AdministratorLog");
            }
            else // LoggerType.DEVELOPER_LOG
            {
                m_LogFileName = ResourcesDepository.GetString("DeveloperLog");
            }


            // Creat log lock
            m_LogLock = new Object();
        }

        /// <summary>
        /// This method appends one record to file and should be used by developer.
        /// </summary>
        public bool UpdateLog(LoggingRecord record, int camIdx)
        {
            string message = null;
            CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);
			// The result is the "Camera" resource, then the index, a space and the record text.
			// For index 2 that is "<Camera>2 <record text>".
			message = ResourcesDepository.GetString("Camera") +camIdx.ToString() + " " + CreateMessageFromRecord(record);
            return UpdateLog(message);
        }

        /// <summary>
        /// A record is turned into its localised text before it is written, so the log holds text,
        /// not numbers.
        /// </summary>
        public bool UpdateLog(LoggingRecord record) 
        {
            return UpdateLog(CreateMessageFromRecord(record));
        }
		
        public bool UpdateLog(string message) 
        {
            return ThreadSafeAppendToLog(message);
        }

        public string GetStartMessage()
        {
            string logRecord = null;
            string decyptedAdmLog = null;
            CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);

            logRecord = ResourcesDepository.GetString("ServiceStarted");

            // The "Incorrectly" word is inserted before "Stopping" only when the previous run did
            // not end properly.
            if (!IsServiceStoppedProperly())
            {
                logRecord += ResourcesDepository.GetString("Incorrectly");
            }

            logRecord += ResourcesDepository.GetString("Stopping");

            // last administrator log record
            decyptedAdmLog = DecryptAdmLog();
            // With no readable administrator log there is no last time to report, so the whole
            // message is dropped.
            if (decyptedAdmLog == null)
            {
                return null;
            }

            // This takes the first 19 characters, which is the length of "yyyy-MM-dd:HH-mm-ss". It
            // assumes the decrypted text begins with a timestamp in that fixed width.
            logRecord += decyptedAdmLog.Substring(0, "yyyy-MM-dd:HH-mm-ss".Length);

            return logRecord;
        }
        
        /// <summary>
        /// This method appends one line to file and should be used only by methods of logger class.
        /// </summary>
        private bool AppendToLog(string message)
        {
            // Callers reach this only through ThreadSafeAppendToLog, which holds m_LogLock.
            if (m_LoggerType == LoggerType.ADMINISTRATOR_LOG)
            {
                return AppendToAdmLog(message);
            }
            else  // LoggerType.DEVELOPER_LOG
            {
                return AppendToDevLog(message);
            }
        }

        /// <summary>
        /// It is the same as AppendToLog, but synchronized - thread safe for writing to file...
        /// </summary>
        private bool ThreadSafeAppendToLog(string message)
        {
            // One lock per Logger instance serialises writers that share this instance. Exit is
            // called on both result paths so the lock is released after a normal return.
            Monitor.Enter(m_LogLock);
            if (AppendToLog(message) == true)
            {
                Monitor.Exit(m_LogLock);
                return true;
            }
            else
            {
                Monitor.Exit(m_LogLock);
                return false;
            }
        }

        private string CreateMessageFromRecord(LoggingRecord record)
        {
            string message = null;
            // The culture must be set on this thread so that GetString returns the localised text.
            CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);

            message = "";

            switch (record)
            {
                case LoggingRecord.START_TIME:
                    message = ResourcesDepository.GetString("ServiceStarted");
                    break;

                case LoggingRecord.STOP_TIME:
                    message = ResourcesDepository.GetString("ServiceStopped");
                    break;

                case LoggingRecord.EMAIL_TIME:
                    message = ResourcesDepository.GetString("EmailSent");
                    break;

                case LoggingRecord.EMAIL_FAILED_TIME:
                    message = ResourcesDepository.GetString("EmailFailed");
                    break;

                case LoggingRecord.SHARED_FOLDER_REPORT_TIME:
                    message = ResourcesDepository.GetString("SharedFolderReportCopied");
                    break;

                case LoggingRecord.SHARED_FOLDER_REPORT_FAILED_TIME:
                    message = ResourcesDepository.GetString("SharedFolderReportFailed");
                    break;

                case LoggingRecord.CURRENT_TIME:
                    message = ResourcesDepository.GetString("CurrentTime");
                    break;

                case LoggingRecord.NO_EDGES:
                    message = ResourcesDepository.GetString("NoEdges");
                    break;

                case LoggingRecord.YES_EDGES:
                    message = ResourcesDepository.GetString("YesEdges");
                    break;

                case LoggingRecord.NO_COUNTING:
                    message = ResourcesDepository.GetString("NoCounting");
                    break;

                case LoggingRecord.YES_COUNTING:
                    message = ResourcesDepository.GetString("YesCounting");
                    break;

                case LoggingRecord.SERVICE_STOPPED_INCORRECTLY:
                    message = ResourcesDepository.GetString("ServiceStoppedIncorrectly");
                    break;

                case LoggingRecord.SETTINGS_CHANGED_BY_CONFIGURE:
                    message = ResourcesDepository.GetString("SettingChangedByConfigure");
                    break;

                case LoggingRecord.SETTINGS_CHANGED_BY_CALIBRATOR:
                    message = ResourcesDepository.GetString("SettingChangedByCalibrator");
                    break;

                case LoggingRecord.CONNECTION_LOST:
                    message = ResourcesDepository.GetString("ConnectionLost");
                    break;
                case LoggingRecord.CONNECTION_ESTABLISHED:
                    message = ResourcesDepository.GetString("ConnectionEstablished");
                    break;
                // Values outside the enum, such as a cast integer, produce a fixed English error
                // text rather than an exception.
                default:
                    message = "Error: unknown log record type.";
                    break;
            }

            return message;
        }

        /// <summary>
        /// This method create a log header.
        /// </summary>
        private string CreateLogHeader()
        {
            string logHeader = null; 
            CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);

            logHeader = "";

            // The header line has the form "<current time> : <CurrentTime text>". A line of '='
            // characters follows it as a separator.
            logHeader += DateStringConverter.GetCurrentFormattedTime(DateTime.Now) + " : "
                + ResourcesDepository.GetString("CurrentTime") + "\r\n";

            logHeader += "==============================================\r\n";

            return logHeader;
        }

        /// <summary>
        /// Appends one time-stamped line to the plain developer log.
        /// </summary>
        private bool AppendToDevLog(string message)
        {
            try
            {
                File.AppendAllText(m_LogFileName, DateStringConverter.GetCurrentFormattedTime(DateTime.Now) + " " + message + "\r\n");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one time-stamped record to the encrypted administrator log; an empty log starts
        /// with its header.
        /// </summary>
        private bool AppendToAdmLog(string message)
        {
            string admLog = DecryptAdmLog();
            if (string.IsNullOrEmpty(admLog))
                admLog = CreateLogHeader();
            admLog += DateStringConverter.GetCurrentFormattedTime(DateTime.Now) + " " + message + "\r\n";
            return WriteAdmLog(admLog);
        }

        private bool WriteAdmLog(string admLog)
        {
            try
            {
                File.WriteAllText(m_LogFileName, m_Cryptor.Encrypt(admLog));
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Logger::WriteAdmLog " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The whole decrypted administrator log, or null when there is none or it cannot be read.
        /// </summary>
        public string DecryptAdmLog()
        {
            try
            {
                if (!File.Exists(m_LogFileName))
                    return null;
                return m_Cryptor.Decrypt(File.ReadAllText(m_LogFileName));
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Logger::DecryptAdmLog " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// True when the last record of the administrator log is the service stop (or there is no log).
        /// </summary>
        private bool IsServiceStoppedProperly()
        {
            string admLog = DecryptAdmLog();
            if (string.IsNullOrEmpty(admLog))
                return true;
            string[] lines = admLog.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return lines[lines.Length - 1].EndsWith(CreateMessageFromRecord(LoggingRecord.STOP_TIME));
        }

        /// <summary>
        /// Writes the current time into the log header, as a sign that the service is alive.
        /// </summary>
        public bool MarkAdmLog()
        {
            lock (m_LogLock)
            {
                string admLog = DecryptAdmLog();
                if (string.IsNullOrEmpty(admLog))
                    admLog = CreateLogHeader();
                else
                    MarkDecryptedAdmLog(ref admLog);
                return WriteAdmLog(admLog);
            }
        }

        /// <summary>
        /// Drops the records older than nDays; the header stays.
        /// </summary>
        public bool CleanAdmLog(int nDays)
        {
            lock (m_LogLock)
            {
                string admLog = DecryptAdmLog();
                if (string.IsNullOrEmpty(admLog))
                    return true;
                DateTime oldest = DateTime.Now.AddDays(-nDays);
                string[] lines = admLog.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder kept = new StringBuilder();
                try
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (i < 2 || DateStringConverter.GetDateTime(lines[i].Substring(0, 19)) >= oldest)
                            kept.Append(lines[i] + "\r\n");
                    }
                }
                catch (Exception ex)
                {
                    Log.UpdateDevLog("Error in Logger::CleanAdmLog " + ex.Message);
                    return false;
                }
                return WriteAdmLog(kept.ToString());
            }
        }

        /// <summary>
        /// This method marks the current time on the decrypted log.
        /// </summary>
        /// <param name="admLog">a string containing the content of the administrator  log.</param>
        private void MarkDecryptedAdmLog(ref string admLog)
        {
            string time = null;

            // delete the time at the beginning of the message
            int index = admLog.IndexOf(' ');
            admLog = admLog.Substring(index);

            // mark the current time
            time = DateStringConverter.GetCurrentFormattedTime(DateTime.Now);
            // For a log that starts "2020-01-10:08-00-00 : Current time", the text before the first
            // space, "2020-01-10:08-00-00", is replaced by the current formatted time.
            admLog = time + admLog;
        }
    }
}
