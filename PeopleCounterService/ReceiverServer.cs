 /*
  * Wraps a statistics server for a people-counter client. Nearly every public method takes a
  * Monitor lock on this object, forwards one call to statisticsServer and releases the lock in
  * finally. When a forwarded call throws, the method calls Disconnect, which clears the server
  * reference and stops the data-sharing thread, then rethrows, so IsConnected reports false until
  * a new connection is made. Counter and video updates are marshalled onto mainForm's UI thread
  * with Invoke, while report notifications go straight to delegates that ResetReportDelegates can
  * clear.
  */
 using System;
 using System.Runtime.InteropServices;
 using System.Threading;
 using System.Windows.Forms;
 using PeopleCounterFunctions;

namespace PeopleCounterService
{
	public partial class ReceiverServer : MarshalByRefObject,IDisposable
	{

		public int m_camIndex;

		/// <summary>
		/// Form whose thread runs the counter and frame delegates; while it is null the update
		/// methods return false without invoking anything.
		/// </summary>
		protected Form mainForm;

        protected UpdateReportProgressDelegate updateReportProgress;
        protected ReportCompleteDelegate reportComplete;
        protected SetReportDelegateMulticam setReport;
        protected ReportSendingCompleteDelegate reportSendingComplete;


		#region Statistics API

		protected UpdateVideoDelegate updateFrame;

		protected UpdateCounterDelegate updateCounter;

		protected UpdateNumberOfSamplesDelegate updateNumberOfSamples;

		protected StatisticsServer statisticsServer;

		#endregion
		
		/// <summary>
		/// Only ever set to false by the code here; IsLocalConnection reports it, and both
		/// Disconnect and disposal clear it.
		/// </summary>
		protected bool localConnection;

		/// <summary>
		/// Disposed and nulled on both disposal paths, so a second disposal finds null and skips
		/// it.
		/// </summary>
		protected IDataShared dataShare;
		/// <summary>
		/// Stopped and dropped by Disconnect.
		/// </summary>
		protected DataSharedThread dataSharedThread;

		/// <summary>
		/// Passing true selects the managed path, and suppressing finalization tells the runtime
		/// not to finalize this object afterwards.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);		// Release managed resources.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The branches are exclusive; the managed path disposes dataShare itself, so the false
		/// branch adds nothing beyond it.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
				DisposeManagedResources();
			else
				DisposeUnmanagedResources();
		}

		private void DisposeManagedResources()
		{
            // The lock is held across Disconnect, which enters the same monitor again; Monitor is
            // reentrant on the owning thread, so this does not deadlock.
            Monitor.Enter(this);
			

			if(dataShare!=null)
			{
				dataShare.Dispose();
				dataShare=null;
			}
			
			localConnection=false;
			Disconnect();

            Monitor.Exit(this);
		}

		private void DisposeUnmanagedResources()
		{
			// Release unmanaged resources. If disposing is false, only the following code is executed.

			if(dataShare!=null)
			{
				dataShare.Dispose();
				dataShare=null;
			}
		}

		#region Remoting Connection
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnected()
        {
            // Connected means only that statisticsServer is non-null; Disconnect is the only
            // code that clears it.
            return (statisticsServer != null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLocalConnection()
        {
            return localConnection;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ConnectToStatisticsServerAPI()
        {
            // The connection attempt runs before the lock is taken. If it leaves statisticsServer
            // null, SetIsAPI throws a NullReferenceException, which the catch turns into
            // Disconnect and a false result; otherwise the result is whatever the connect call
            // returned.
            bool success = ConnectToStatisticsServer();
            try
            {
                Monitor.Enter(this);
                statisticsServer.SetIsAPI(true);
                return success;
            }
            catch (Exception e)
            {
                Log.UpdateDevLog(
                    "Error in StatisticsServer,ReceiverServer::ConnectToStatisticsServerAPI " + e.Message);
                // This thread already holds the lock here, which works because the monitor is
                // reentrant.
                Disconnect();
                return false;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

		/// <summary>
		/// Can be called repeatedly: each step only overwrites fields or checks for null, so a
		/// second call finds no thread to stop.
		/// </summary>
		public void Disconnect()
		{
			Monitor.Enter(this);
			localConnection=false;
			statisticsServer=null;

			if (dataSharedThread!=null)
			{
				dataSharedThread.StopWorking();
                dataSharedThread=null;
            }

            Monitor.Exit(this);
            }

		/// <summary>
		/// Unlike SetIsCalc there is no null check, so calling this while disconnected raises
		/// NullReferenceException, runs Disconnect again and rethrows to the caller.
		/// </summary>
		public void SetDesiredResolution(int width,int height)
		{
			try
			{
				Monitor.Enter(this);
				statisticsServer.SetDesiredResolution(width,height);
			}
			catch(Exception e)
			{
				Disconnect();
				throw e;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

        public void SetCamIndex(int index)
        {
            try
            {
                Monitor.Enter(this);
                statisticsServer.SetCamIndex(index);
            }
            catch (Exception e)
            {
                Disconnect();
                throw e;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// With no server this throws rather than returning an empty array.
        /// </summary>
        public string[] GetEntrancesNames()
        {
            try
            {
                Monitor.Enter(this);
                return statisticsServer.GetEntrancesNames();
            }
            catch (Exception e)
            {
                Disconnect();
                throw e;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Returns true only when a server is connected, mainForm is set and the Invoke of
        /// updateCounter finished without throwing; this method takes no lock.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateCounterMethod(int counter, int counterOut)
		{
			if(statisticsServer!=null)
			{
				if(mainForm!=null)
				{
					try
					{
						// Invoke blocks until the UI thread has run the delegate, so an exception
						// raised there comes back here and becomes a false result rather than a
						// disconnect.
						mainForm.Invoke(updateCounter, new object[]{counter, counterOut});
					}
					catch(Exception exception)
					{
                        Log.UpdateDevLog("Error in StatisticsServer,ReceiverServer::UpdateCounterMethod " + exception.Message);
						return false;
					}
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Same gating and result as UpdateCounterMethod, handing the pixel buffer and its
        /// dimensions to updateFrame.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateVideoMethod(byte[] pixels, int width, int height)
		{
			
            if(statisticsServer!=null)
			{
				if(mainForm!=null)
				{
					try
					{
						mainForm.Invoke(updateFrame, new object[]{pixels, width, height});
					}
					catch(Exception exception)
					{
                        Log.UpdateDevLog("Error in StatisticsServer,ReceiverServer::UpdateVideoMethod " + exception.Message);
						return false;
					}
					return true;
				}
			}
			return false;
		}

		public int GetIn(int camIndex)
		{
			// -1 marks "not connected" and cannot be confused with a count; the check runs inside
			// the lock, so a Disconnect from another thread cannot come between it and the call.
			try
			{
				Monitor.Enter(this);
				if(statisticsServer==null)
					return -1;
				return statisticsServer.GetIn(camIndex);
			}
			catch(Exception e)
			{
				Disconnect();
				throw e;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Mirrors GetIn, with -1 again meaning no server.
		/// </summary>
		public int GetOut(int camIndex)
		{
			try
			{
				Monitor.Enter(this);
				if(statisticsServer==null)
					return -1;
				return statisticsServer.GetOut(camIndex);
			}
			catch(Exception e)
			{
				Disconnect();
				throw e;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// With no server the call is silently skipped; only an exception from the server itself
		/// disconnects.
		/// </summary>
		public void SetIsCalc([MarshalAs(UnmanagedType.U1)] bool _isCalc,int camIndex)
		{
			try
			{
				Monitor.Enter(this);
				if(statisticsServer!=null)
					statisticsServer.SetIsCalc(_isCalc,camIndex);
			}
			catch(Exception e)
			{
				Disconnect();
				throw e;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void SetIsWriteVideo([MarshalAs(UnmanagedType.U1)] bool _isVideo, int camIndex)
		{
			try
			{
				Monitor.Enter(this);
				if(statisticsServer!=null)
					statisticsServer.SetIsWriteVideo(_isVideo,camIndex);
			}
			catch(Exception e)
			{
				Disconnect();
				throw e;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}



		#endregion
		
        #region Report functions

        /// <summary>
        /// transfers message from thread to form
        /// </summary>
        public void ReportComplete(int numberOfPeople, int numberOfPeopleOut)
        {
            // A missing delegate is reported by throwing a plain Exception rather than the call
            // returning normally.
            if (reportComplete != null)
                reportComplete(numberOfPeople, numberOfPeopleOut);
            else
                throw new Exception("ReportComplete failed");
        }

        /// <summary>
        /// Forwards the report text together with totalSize and index unchanged to setReport.
        /// </summary>
        public void SetReport(string report, int totalSize, int index)
        {

            if (setReport != null)
                setReport(report, totalSize, index);
            else
                throw new Exception("SetReport failed");
        }

        public void ReportSendingComplete()
        {
            if (reportSendingComplete != null)
                reportSendingComplete();
            else
                throw new Exception("Report sending failed");
        }

        /// <summary>
        /// After this call, ReportComplete, SetReport and ReportSendingComplete throw until their
        /// delegates are set again.
        /// </summary>
        public void ResetReportDelegates()
        {
            updateReportProgress = null;
            reportComplete = null;
            setReport = null;
            reportSendingComplete = null;
        }
        #endregion

        #region Set options
        /// <summary>
        /// The option methods use the unguarded pattern: with no server they throw, disconnect and
        /// rethrow.
        /// </summary>
        public void SetDrawGrid([MarshalAs(UnmanagedType.U1)] bool draw)
        {
            try
            {
                Monitor.Enter(this);
                statisticsServer.SetDrawGrid(draw);
            }
            catch (Exception exception)
            {
                Disconnect();
                throw exception;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetShowCounters()
        {
            try
            {
                Monitor.Enter(this);
                return statisticsServer.GetShowCounters();
            }
            catch (Exception exception)
            {
                Disconnect();
                throw exception;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void SetShowCounters([MarshalAs(UnmanagedType.U1)] bool counters)
        {
            try
            {
                Monitor.Enter(this);
                statisticsServer.SetShowCounters(counters);
            }
            catch (Exception exception)
            {
                Disconnect();
                throw exception;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Both dates come back through the ref parameters filled by the server call.
        /// </summary>
        public void GetStartAndFinishDates(ref DateTime startDate, ref DateTime finishDate)
        {
            try
            {
                Monitor.Enter(this);
                statisticsServer.GetStartAndFinishDates(ref startDate, ref finishDate);
            }
            catch (Exception e)
            {
                Disconnect();
                throw e;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion

        #region IsUpdateDelegateRegistered
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUpdateDelegateRegistered()
        {
            // Reports false when there is no server.
            try
            {
                Monitor.Enter(this);
                if (statisticsServer == null)
                    return false;
                return statisticsServer.IsUpdateDelegateRegistered();
            }
            catch (Exception e)
            {
                Disconnect();
                throw e;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
        
        #region GetCurrentImage
        /// <summary>
        /// Returns null rather than throwing when no server is connected, so callers must check for
        /// null before using the image.
        /// </summary>
        public byte[] GetCurrentImage(int width, int height, int camIndex)
        {
            try
            {
                Monitor.Enter(this);
                if(statisticsServer==null)
                    return null;
                return statisticsServer.GetCurrentImage(width, height, camIndex);
            }
            catch(Exception e)
            {
                Disconnect();
                throw e;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion
	}
}
