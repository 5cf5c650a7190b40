/*
 * Polls once a second until told to finish. When ReportWorker says reports are due, it optionally
 * downloads mail attachments and then imports the report folder into the database. The m_finished
 * flag is shared between the looping thread and StopWorking, which the service calls from another
 * thread.
 */
using PeopleCounterFunctions;
using StatisticsPersistingEngine;
using System;
using System.IO;
using System.Threading;

namespace PeopleCounterMailDownloader
{
	public class WorkingThread
	{
		private bool m_finished = false;

		//--------------------------------------------------------------------------
		public WorkingThread()
		{
			m_finished = false;
			// When reports are not needed, the flag is set here, so StartWorking returns on its
			// first check without doing any work.
			if( !ReportWorker.DoNeed2RevieveReports )
			{
				StopWorking();
			}
		}

		//--------------------------------------------------------------------------
		public void StartWorking()
		{
			while( m_finished == false )
			{
				if( ReportWorker.IsItTimeToReceiveReports() )
				{
					if( ReportWorker.DoNeed2DownloadEmails )
					{
						DownloadEmails();
					}

					// Runs whenever reports are due, even when the mail download is skipped.
					SaveReportsFolder2DB();
				}
				Thread.Sleep(1000);
			}
		}

		//--------------------------------------------------------------------------
		public void StopWorking()
		{
			Console.WriteLine("Working thread has been stopped");
			m_finished = true;
		}

		//--------------------------------------------------------------------------
		private void DownloadEmails()
		{
			ReportWorker.SetLastReportCheckTime(DateTime.Now, false);
			EmailWorker.ConnectToEmailSaveAllAttachments();
			ReportWorker.SetLastReportCheckTime(DateTime.Now, true);
		}

		//--------------------------------------------------------------------------
		private void SaveReportsFolder2DB()
		{
			OfficeSettings os = null;
			MailboxParameters mboxParams = null;
			string[] reports = null;

			ReportWorker.SetLastReportCheckTime(DateTime.Now, false);
			os = OfficeSettings.Create();

			mboxParams = MailboxParameters.LoadParameters();
			try
			{
				if (Directory.Exists(mboxParams.reportFolder))
				{
					// Captures the file list before conversion, so only files present then are
					// deleted, and files that arrive during conversion stay for the next pass.
					reports = Directory.GetFiles(mboxParams.reportFolder);

					ReportsToDBConverter.ConvertReportsToDB(mboxParams.reportFolder);

					if (os.DataAccess == OfficeSettings.DataAccessType.DB)
					{
						foreach (string fileName in reports)
						{
							File.Delete(fileName);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and the thread pauses ten seconds, and the check time is
				// still updated afterwards.
				Log.UpdateDevLog("Error in MD: " + ex.ToString());
				Thread.Sleep(10000);
			}
			ReportWorker.SetLastReportCheckTime(DateTime.Now, true);
		}

		#region Private data
		static private int reportsReceiveTimeInterval = 60000;
		#endregion
	}
}
