using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using PeopleCounterFunctions;

namespace PeopleCounterService
{
    public partial class ReceiverServer
    {
        /// <summary>
        /// the form on whose thread the counters, frames and report parts are handed to the
        /// given delegates; camIndex is the entrance to watch (the number of entrances: all)
        /// </summary>
        public ReceiverServer(Form _mainForm, UpdateVideoDelegate _updateFrame, UpdateCounterDelegate _updateCounter, int camIndex,
            UpdateReportProgressDelegate _updateReportProgress, ReportCompleteDelegate _reportComplete,
            SetReportDelegateMulticam _setReport, ReportSendingCompleteDelegate _reportSendingComplete)
        {
            mainForm = _mainForm;
            updateFrame = _updateFrame;
            updateCounter = _updateCounter;
            m_camIndex = camIndex;
            updateReportProgress = _updateReportProgress;
            reportComplete = _reportComplete;
            setReport = _setReport;
            reportSendingComplete = _reportSendingComplete;
        }

        /// <summary>
        /// connects to the service on this machine and registers for the counters and frames;
        /// when the service sees the shared maps of this client, frames come through them
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ConnectToStatisticsServer()
        {
            try
            {
                Monitor.Enter(this);
                if (ChannelServices.GetChannel("tcp") == null)
                {
                    // the service calls back through this channel
                    ChannelServices.RegisterChannel(StatisticsServer.CreateChannel(0), false);
                }
                statisticsServer = (StatisticsServer)Activator.GetObject(typeof(StatisticsServer),
                    "tcp://127.0.0.1:" + ResourcesDepository.GetString("RemotingPort") + "/" + StatisticsServer.ObjectUri);

                // a creator without a frame delegate (an API client) gets the counters only
                localConnection = ConnectLocally();
                statisticsServer.RegisterNewEventHandler(updateFrame != null ? new UpdateVideoDelegate(UpdateVideoMethod) : null,
                    new UpdateCounterDelegate(UpdateCounterMethod), m_camIndex);
                if (localConnection)
                {
                    dataSharedThread = new DataSharedThread(new UpdateVideoDelegate(UpdateVideoMethod), dataShare,
                        new DataSharedThread.GetValue(IsConnected), new DataSharedThread.GetValue(IsLocalConnection), null);
                    Thread thread = new Thread(dataSharedThread.StartWorking);
                    thread.IsBackground = true;
                    thread.Start();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,ReceiverServer::ConnectToStatisticsServer " + e.Message);
                Disconnect();
                return false;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        // a client with a frame delegate writes a random key into the test map; every client asks
        // the service whether it reads its key there, so the service keeps no earlier client's
        // answer (an empty key, which the map never holds, is not read)
        private bool ConnectLocally()
        {
            byte[] key = Guid.NewGuid().ToByteArray();
            DataSharedStatus status = new DataSharedStatus();
            using (FileMap testShare = new FileMap(StatisticsServer.TestMapName, key.Length))
            {
                if (updateFrame == null || !testShare.Write(key, new UInt32[] { (UInt32)key.Length }, 1, ref status))
                    key = new byte[0];
                if (!statisticsServer.SetLocalConnection(key))
                {
                    return false;
                }
            }
            if (dataShare == null)
            {
                dataShare = new FileMap(StatisticsServer.VideoMapName, StatisticsServer.MaxFrameSize);
            }
            return true;
        }

        public void UpdateReportProgress(int percentComplete)
        {
            if (updateReportProgress != null)
                updateReportProgress(percentComplete);
            else
                throw new Exception("UpdateReportProgress failed");
        }
    }
}
