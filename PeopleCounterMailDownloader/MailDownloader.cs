/*
 * Hosts a Windows service whose only job is to run a WorkingThread loop on its own thread. OnStart
 * builds the worker and a thread bound to its StartWorking method, sets that thread's culture, and
 * starts it. OnStop asks the worker to finish by setting its flag, and the loop ends at its next
 * check.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using PeopleCounterFunctions;

namespace PeopleCounterMailDownloader
{
	public class MailDownloader : ServiceBase
	{
		private WorkingThread workClass = null;
		private Thread workThread = null;

		//--------------------------------------------------------------------------
		public MailDownloader()
		{
			// Becomes true only after every property is set, so if any step throws, the finally
			// block disposes the service before the exception leaves the constructor.
			bool bInitialized = false;

			try
			{
				// Get resource
				ServiceName = MyResources.GetString( "ServiceName" );
				// Stop is the only control request the service accepts.
				CanHandlePowerEvent = false;
				CanHandleSessionChangeEvent = false;
				CanPauseAndContinue = false;
				CanShutdown = false;
				CanStop = true;

				workClass = null;
				workThread = null;
				bInitialized = true;
			}
			finally
			{
				if( !bInitialized )
					// If error has been ocurred
					Dispose( true );
			}
		}

		//--------------------------------------------------------------------------
		public void StartWorkingThread()
		{
			// Create working thread class
			workClass = new WorkingThread();

			// Create working thread
			workThread = new Thread( workClass.StartWorking );

			// Set proper culture
			CultureManager.SetCurrentThreadCulture( workThread );
			
			// Start thread
			workThread.Start();
		}

		//--------------------------------------------------------------------------
		public void StopWorkingThread()
		{
			// Stop working thread
			workClass.StopWorking();
		}

		//--------------------------------------------------------------------------
		protected override void OnStart(string[] args)
		{
			base.OnStart (args);
			StartWorkingThread();
		}

		//--------------------------------------------------------------------------
		protected override void OnStop()
		{
			base.OnStop();

			StopWorkingThread();
		}

		//--------------------------------------------------------------------------
		protected override Boolean OnPowerEvent( PowerBroadcastStatus powerStatus )
		{
			return base.OnPowerEvent( powerStatus );
		}
	}
}
