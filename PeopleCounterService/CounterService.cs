/*
 * Runs the counting as a Windows service. OnStart publishes the statistics server over TCP
 * remoting, starts its working loop on a thread of its own, then starts one CountingEngine per
 * entrance, each given that server. OnStop undoes these steps in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;
using System.Threading;
using PeopleCounterFunctions;

namespace PeopleCounterService
{
	/// <summary>
	/// The service PeopleCounterService: publishes the statistics server over remoting on
	/// 127.0.0.1, runs its working loop and one counting engine per entrance of the settings.
	/// </summary>
	public class CounterService : ServiceBase
	{
		private StatisticsServer server = null;
		private TcpChannel channel = null;
		private Thread workThread = null;
		private List<CountingEngine> engines = null;

		//--------------------------------------------------------------------------
		public CounterService()
		{
			ServiceName = ResourcesDepository.GetString( "PeopleCounterServiceName" );
			CanPauseAndContinue = false;
			CanShutdown = false;
			CanStop = true;
		}

		//--------------------------------------------------------------------------
		public void StartWorking()
		{
			server = StatisticsServer.Create();

			// The port is read from the resources as text; a value that is not a number throws
			// FormatException here, before anything is registered.
			channel = StatisticsServer.CreateChannel( Convert.ToInt32( ResourcesDepository.GetString( "RemotingPort" ) ) );
			ChannelServices.RegisterChannel( channel, false );
			RemotingServices.Marshal( server, StatisticsServer.ObjectUri );

			workThread = new Thread( server.SafeStartWorking );
			// The culture is set before Start, so the loop runs with it from its first step.
			CultureManager.SetCurrentThreadCulture( workThread );
			workThread.Start();

			engines = new List<CountingEngine>();
			int numberOfEntrances = Utilities.GetNumberOfEntrances();
			for( int i = 0; i < numberOfEntrances; i++ )
			{
				// Engine i serves entrance i, and each engine is started as soon as it is built.
				engines.Add( new CountingEngine( server, i ) );
				engines[i].Start();
			}
		}

		//--------------------------------------------------------------------------
		public void StopWorking()
		{
			// The engines are stopped first, then the loop is told to stop, and Join waits for
			// SafeStartWorking to return; only after that is the server unpublished and the
			// channel freed.
			foreach( CountingEngine engine in engines )
				engine.Stop();
			server.StopWorking();
			workThread.Join();
			RemotingServices.Disconnect( server );
			ChannelServices.UnregisterChannel( channel );
		}

		//--------------------------------------------------------------------------
		protected override void OnStart(string[] args)
		{
			base.OnStart( args );
			StartWorking();
		}

		//--------------------------------------------------------------------------
		protected override void OnStop()
		{
			base.OnStop();
			StopWorking();
		}
	}
}
