/*
 * Loads the reports in the directory named by the first argument into the database, then deletes
 * that directory; any failure, including a missing argument, is shown in a message box and logged.
 */
using StatisticsPersistingEngine;
using System;
using System.IO;
using System.Windows.Forms;

namespace DBStatisticsLoader
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                //1st Argument is the report directory
                string reportPath = args[0];
                if (Directory.Exists(reportPath))
                {
                    ReportsToDBConverter.ConvertReportsToDB(reportPath);
                    // Runs only if conversion returned without throwing, so a failed load leaves
                    // the reports on disk.
                    Directory.Delete(reportPath, true);
                }
            }
            catch (Exception _e)
            {
                MessageBox.Show(_e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                PeopleCounterFunctions.Log.UpdateDevLog(_e.ToString());
            }
        }
    }
}
