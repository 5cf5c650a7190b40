/*
 * Routes all logging through two shared static loggers, one for the developer log and one for the
 * administrator log. Each method forwards to the matching logger and returns that logger's success
 * flag. Because the loggers are static, every caller in the process shares their state and locks.
 */
namespace PeopleCounterFunctions
{
    public class Log
    {
        private static Logger m_DevLogger = new Logger(LoggerType.DEVELOPER_LOG);
        private static Logger m_AdmLogger = new Logger(LoggerType.ADMINISTRATOR_LOG);
        
        public static bool UpdateDevLog(LoggingRecord record)
        {
            return m_DevLogger.UpdateLog(record);
        }

        public static bool UpdateDevLog(string message)
        {
            return m_DevLogger.UpdateLog(message);
        }

        public static bool UpdateAdmLog(LoggingRecord record, int camIdx)
        {
            // Only camera indexes of 0 or more are written. A negative index writes nothing and
            // returns false.
            if (camIdx >= 0)
                return m_AdmLogger.UpdateLog(record, camIdx);
            return false;

        }


        public static bool UpdateAdmLog(LoggingRecord record)
        {
            return m_AdmLogger.UpdateLog(record);
        }

        public static bool UpdateAdmLog(string message)
        {
            return m_AdmLogger.UpdateLog(message);
        }

        public static bool MarkAdmLog()
        {
            return m_AdmLogger.MarkAdmLog();
        }

        /// <summary>
        /// The header's first two lines are always kept. Records dated more than nDays before now
        /// are dropped.
        /// </summary>
        public static bool CleanAdmLog(int nDays)
        {
            return m_AdmLogger.CleanAdmLog(nDays);
        }

        /// <summary>
        /// Returns null when the administrator log is missing or cannot be read.
        /// </summary>
        public static string GetStartMessage()
        {
            return m_AdmLogger.GetStartMessage();
        }

        // this method read the whole deciphered contant of the administrator log
        public static string DecryptAdmLog()
        {
            return m_AdmLogger.DecryptAdmLog();
        }
    }
}
