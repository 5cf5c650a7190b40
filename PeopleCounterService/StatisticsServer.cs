using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;

using PeopleCounterFunctions;


namespace PeopleCounterService
{
    /// <summary>
    /// Remoting object that holds statistics: number of entering people
    /// Clients subscribe for events. When number of people changes, this class
    /// notifies all subscribed clients by invoking delegate
    /// </summary>
    public partial class StatisticsServer : MarshalByRefObject,
        IDisposable
    {
        protected bool handlersUpdatted; //flag to indicate that we can't delete registered delegate
        //because it was changed in the other thread during sending probably

        protected UpdateVideoDelegate videoHandler;
        protected UpdateVideoDelegate videoRemoteHandler;
        protected UpdateCounterDelegate counterHandler;
        protected StatisticsThread m_statThread;

        // desired resolution
        protected int width;
        protected int height;

        protected AutoResetEvent updateEvent;
        protected byte[] currentFrame;

        protected EntranceInfo[] m_entrances;
        protected int m_camIndex;

        protected int counterIn; //those are temporary fields
        protected int counterOut;

        protected bool drawGrid; // should image contain grid with regions of interest
        protected bool showCounters;//should counters be shown on the image

        protected bool m_finished; // flag to cancel the thread

        // set to true if the remote connection is API
        protected bool isApi;

        // if true, then we merge images from all entrances into one
        // and whole service works with one video and one counter togather
        protected bool m_isAllEntrances;

        // delegate of function to return current camera image
        protected GetCurrentCameraImageDelegate[] getCurrentCameraImage;

        static protected object lockObj = new Object();

        static protected StatisticsServer singleton = null;

        protected bool localConnection;
        protected int numFailedLocalAttempts;
		static protected int maxNumFailedLocalAttempts = 100;
        
        protected IDataShared dataShare;
        // shared memory object used for testing of the shared memory only
        protected IDataShared testShare;
        // this array holds the size of the data passed through the shared memory:
        // the pixels plus the 8 bytes of the resolution
        protected UInt32[] dataShareDims;
        // this array holds the resolution of images sent to a remote USF form. This values
        // can differ from the original resolution, for example: the USF form part, which
        // shows the live video can have dimensions 100 by 100 although the original image
        // has 320 by 240. In this example the resulting array holds -and sends- the value 
        // of 100 by 100. And the remote USF form re-sizes the image accordingly.
        protected byte[] realResolution;

        //some members and functions from IForm that are independant of GUI
        //functions are added as required

        /// <summary>
        /// overwritten standard function for the class, returns null
        /// in order to avoid timeouts
        /// </summary>
        override public object InitializeLifetimeService()
        {
            //every 20 minutes a object in the remoting service has to have a life time
            //service object so that the server doesn not lose connection to the client 
            // A null lease makes the remoting object live as long as the process, so it is not
            // dropped between client calls.
            return null;
        }

        /// <summary>
        /// register an event handler for events 
        /// </summary>
        /// <param name="innerHandler"></param>
        public int RegisterNewEventHandler(UpdateVideoDelegate _videoHandler, 
            UpdateCounterDelegate _counterHandler)
        {
            Monitor.Enter(this);
            // This is set so that a delivery failing on the old handlers at the same moment does
            // not null the handlers registered here.
            handlersUpdatted = true;
            videoRemoteHandler = _videoHandler;
            videoHandler = _videoHandler;
            if (localConnection == true)
            {
                numFailedLocalAttempts = 0;
                // On a local connection, frames go to shared memory through WriteDataShareMethod.
                // The client's own delegate stays in videoRemoteHandler as the fallback.
                videoHandler = new UpdateVideoDelegate(WriteDataShareMethod);
            }
            counterHandler = _counterHandler;
            Monitor.Exit(this);

            // Only one client is held. A new registration replaces the previous one, and the ID is
            // always 0.
            int clientID = 0;
            return clientID;
        }

        // set the function that will be used for updating either USF or API
        // with number of camera index
        public int RegisterNewEventHandler(UpdateVideoDelegate _videoHandler, 
            UpdateCounterDelegate _counterHandler, int camIndex)
        {
            Monitor.Enter(this);
            handlersUpdatted = true;
            videoRemoteHandler = _videoHandler;
            videoHandler = _videoHandler;
            if (localConnection == true)
            {
                numFailedLocalAttempts = 0;
                videoHandler = new UpdateVideoDelegate(WriteDataShareMethod);
            }
            counterHandler = _counterHandler;
            // A camIndex equal to the number of entrances selects the sum over all entrances.
            // StartWorking checks this on every pass.
            m_camIndex = camIndex;
            Monitor.Exit(this);

            int clientID = 0;
            return clientID;
        }

        /// <summary>
        /// unregister event handler for the event associated with it
        /// </summary>
        /// <param name="clientID"></param>
        public void UnregisterEventHandler(int clientID)
        {
            Monitor.Enter(this);
            // The ID is ignored. videoRemoteHandler stays set.
            videoHandler = null;
            counterHandler = null;
            Monitor.Exit(this);
        }

        /// <summary>
        /// the desired frame width, if height is zero, then service decides what is the height
        /// according to source size, if both width and height in parameter are zero,
        /// then original size image is returned
        /// </summary>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        public void SetDesiredResolution(int _width, int _height)
        {
            Monitor.Enter(this);

            width = _width;
            height = _height;
            currentFrame = null;
            
            Monitor.Exit(this);
        }

        /// <summary>
        /// returns true of at least one client is connected
        /// false otherwise
        /// </summary> 
        [return : MarshalAs(UnmanagedType.U1)]
        public bool HaveClients()
        {
            Monitor.Enter(this);
            // && binds tighter than ||, so this is true when both handlers are set, or in API mode
            // whatever the handlers are.
            bool haveClient = videoHandler != null && counterHandler != null || isApi == true;
            Monitor.Exit(this);
            return haveClient;
        }

        /// <summary>
        /// function tells service, whether there is a regular USF or an API connection
        /// if there is an API, then service does not wait for videoHandler to appear,
        /// but starts execution as soon as counterHandler appears (as it is the
        /// only required parameter)
        /// </summary>
        /// <param name="_isApi"></param>        
        public void SetIsAPI([MarshalAs(UnmanagedType.U1)] bool _isApi)
        {
            Monitor.Enter(this);
            try
            {
                isApi = _isApi;
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::SetIsAPI " + e.Message);
            }

            Monitor.Exit(this);
        }

        /// <summary>
        /// sets a flag to true or false, and this fact defines if stat thread needs to calculate or not
        /// if some camIndex was somehow wrong, we just return without setting it
        /// </summary>
        /// <param name="_isCalc"></param>
        public void SetIsCalc([MarshalAs(UnmanagedType.U1)] bool _isCalc, int camIndex)
        {
            Monitor.Enter(this);
            try
            {
                int numberOfEntrances = Utilities.GetNumberOfEntrances();
                // The index is checked against the configured entrance count, not
                // m_entrances.Length. A negative index throws, is only logged, and leaves the flag
                // unchanged.
                if (camIndex < numberOfEntrances)
                {
                    m_entrances[camIndex].isCalc = _isCalc;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::SetIsCalc " + e.Message);
            }
            Monitor.Exit(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsCalc(int camIndex)
        {
            bool res = true;
            Monitor.Enter(this);
            try
            {
                // An index past the end returns the default true. A negative one throws, is
                // logged, and also gives true.
                if (camIndex < m_entrances.Length)
                {
                    res = m_entrances[camIndex].isCalc;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::GetIsCalc " + e.Message);
            }
            Monitor.Exit(this);

            return res;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsApi()
        {
            bool res = false;
            Monitor.Enter(this);
            try
            {
                res = isApi;
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::GetIsApi " + e.Message);
            }
            Monitor.Exit(this);

            return res;
        }

        /// <summary>
        /// returns the flag that defines if stat thread needs to update video or not
        /// if some camIndex was somehow wrong, we return true
        /// </summary>
        /// <param name="camIndex"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsWriteVideo(int camIndex)
        {
            bool res = true;
            Monitor.Enter(this);
            try
            {
                if (camIndex < m_entrances.Length)
                {
                    res = m_entrances[camIndex].isWriteVideo;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::GetIsWriteVideo " + e.Message);
            }
            Monitor.Exit(this);

            return res;
        }

        /// <summary>
        /// sets a flag to true or false, and this fact defines if stat thread needs to update video or not
        /// if some camIndex was somehow wrong, we just return without setting it
        /// </summary>
        /// <param name="_isVideo"></param>
        public void SetIsWriteVideo([MarshalAs(UnmanagedType.U1)] bool _isVideo, int camIndex)
        {
            Monitor.Enter(this);
            try
            {
                int numberOfEntrances = Utilities.GetNumberOfEntrances();
                if (camIndex < numberOfEntrances)
                {
                    m_entrances[camIndex].isWriteVideo = _isVideo;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::SetIsWriteVideo " + e.Message);
            }
            Monitor.Exit(this);
        }

        /// <summary>
        /// if camIndex is wrong, we return wrong number - - 1
        /// </summary>
        /// <param name="camIndex"></param>
        /// <returns></returns>
        public int GetIn(int camIndex)
        {
            // -1 marks an unknown entrance. A negative index also ends in -1, after the exception
            // is logged.
            int res = -1;
            Monitor.Enter(this);
            try
            {
                int numberOfEntrances = Utilities.GetNumberOfEntrances();
                if (camIndex < numberOfEntrances)
                {
                    res = m_entrances[camIndex].counter;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::GetIn " + e.Message);
            }
            Monitor.Exit(this);

            return res;
        }

        /// <summary>
        /// if camIndex is wrong, we return wrong number - - 1
        /// </summary>
        /// <param name="camIndex"></param>
        /// <returns></returns>
        public int GetOut(int camIndex)
        {
            int res = -1;
            Monitor.Enter(this);
            try
            {
                int numberOfEntrances = Utilities.GetNumberOfEntrances();
                if (camIndex < numberOfEntrances)
                {
                    res = m_entrances[camIndex].counterOut;
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::GetOut " + e.Message);
            }
            Monitor.Exit(this);

            return res;
        }

        public int GetWidth()
        {
            return width;
        }

        public int GetHeight()
        {
            return height;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDrawGrid()
        {            
            return drawGrid;
        }

        public void SetDrawGrid([MarshalAs(UnmanagedType.U1)] bool draw)
        {
            drawGrid = draw;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetShowCounters()
        {
            return showCounters;
        }

        public void SetShowCounters([MarshalAs(UnmanagedType.U1)] bool counters)
        {
            showCounters = counters;
        }
        
        public void SetIsAllEntrances([MarshalAs(UnmanagedType.U1)] bool _isAll)
        {
            m_isAllEntrances = _isAll;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsAllEntrances()
        {
            return m_isAllEntrances;
        }
        /// <summary>
        /// called by StatisticsThread object to update the latest frame
        /// and counter, this function is called in order to update the last
        /// frame for HandlerMethod, so that a client can get it from werver
        /// it is called every time the new frame is present
        /// w andh are the frame depimesions
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="_counter"></param>
        /// <param name="camIndex"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateFrameAndCounter(byte[] frame, int _counter, int _counterOut, int frameWidth, int frameHeight, int camIndex)
        {
            //take care of the frame dimensions and number of registered clietns, not to overload the system
            //with unnececssary calculations
            if ((videoHandler != null && width == frameWidth && height == frameHeight) ||
                (counterHandler != null || this.GetIsApi() == true))
            {
                //possibly because everything may happen in remoting service
                if (Monitor.TryEnter(this, 100))
                {
                    // This is reached only when a video client wants exactly this frame size, or
                    // whenever a counter client or the API is present. If the lock is not free
                    // within 100 ms, the update is dropped and false is returned. The array is
                    // kept by reference, not copied.
                    m_entrances[camIndex].currentFrame = frame;
                    m_entrances[camIndex].counter = _counter;
                    m_entrances[camIndex].counterOut = _counterOut;
                    
                    Monitor.Exit(this);

                    // This wakes StartWorking, which otherwise only wakes on its 100 ms timeout.
                    updateEvent.Set();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// returns the current image of the camera with desired dimensions
        /// </summary>
        /// <returns></returns>
        public byte[] GetCurrentImage(int width, int height, int camIndex)
        {
            if (getCurrentCameraImage[camIndex] != null)
            {
                // An entrance with no delegate registered gives null.
                return getCurrentCameraImage[camIndex](width,height);
            }
            return null;
        }

        public void RegisterGetCurrentCameraImageDelegate(GetCurrentCameraImageDelegate
            _getCurrentCameraImage, int camIndex)
        {
            getCurrentCameraImage[camIndex] = _getCurrentCameraImage;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WriteDataShareMethod(byte[] pixels, int width, int height)
        {
            DataSharedStatus errStatus = new DataSharedStatus();
            if (dataShare == null || dataShareDims == null)
            {
                return false;
            }

            // The size written is the pixel bytes plus 8 resolution bytes. A 320x240 frame with 3
            // bytes per pixel gives 230400 + 8 = 230408.
            dataShareDims[0] = (UInt32)(pixels.Length + 8);
            // fill the resolution array. It stores the picture resolution 
            realResolution[3] = (byte)(width % 256);
            width = width >> 8;
            realResolution[2] = (byte)(width % 256);
            width = width >> 8;
            realResolution[1] = (byte)(width % 256);
            width = width >> 8;
            realResolution[0] = (byte)(width % 256);
            realResolution[7] = (byte)(height % 256);
            height = height >> 8;
            realResolution[6] = (byte)(height % 256);
            height = height >> 8;
            realResolution[5] = (byte)(height % 256);
            height = height >> 8;
            realResolution[4] = (byte)(height % 256);

            // check 'was data read at least once' flag
            if (dataShare.IsDataNew(ref errStatus))
            {
                // local connection is failed, revert to remoting
                numFailedLocalAttempts++;
                // IsDataNew still being true means the reader has not taken the previous frame.
                // The frame is still written over it. After more than maxNumFailedLocalAttempts
                // such writes in a row, false is returned, and UpdateClientVideos then falls back
                // to remoting.
                if (numFailedLocalAttempts > maxNumFailedLocalAttempts)
                {
                    return false;
                }
            }
            else
            {
                // A single read by the other side resets the run of unread writes.
                numFailedLocalAttempts = 0;
            }

            return dataShare.Write(pixels, realResolution, dataShareDims, 1, ref errStatus);
        }

        ///////////////////////HANDLERS//////////////////////////

        /// <summary>
        /// access to event handler is synchronized, as well as setNewConterValue
        /// is used, since we access video Handler from two threads
        /// </summary>
        protected void UpdateClientVideos(byte[] currentFrame)
        {
            Monitor.Enter(this);
            // This flag is cleared before the call. A registration made during the call sets it
            // again, and then a failure below must not discard the new handlers.
            handlersUpdatted = false;
            // The handler and resolution are copied under the lock and the call is made outside
            // it. A slow or dead remote client therefore does not hold up registration or
            // UpdateFrameAndCounter.
            UpdateVideoDelegate theVideoHandler = videoHandler;    
            int currentWidth = width;
            int currentHeight = height;
            Monitor.Exit(this);

            bool mustBeCalled = false;
            //updating clients
            try
            {
                if (theVideoHandler != null && currentFrame != null)
                {
                    // A handler that returns false counts as a failure, the same as an exception.
                    mustBeCalled = !theVideoHandler(currentFrame, currentWidth, currentHeight);
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::UpdateClientVideos " + e.Message);
                mustBeCalled = true;                
            }

            if (mustBeCalled)//Handlers have changed
            {
                Monitor.Enter(this);
                // check for flag. if it is false, then we clear the
                // handler, although the connection could be unexpectedly
                // closed during acquiring the lock. This is why there is 
                // flag to support the situation when the connection was
                // normal and we need to keep it open 
                if (handlersUpdatted == false)
                {
                    // A failed remote client loses both handlers. A failed local connection
                    // instead goes back to the remote video delegate saved at registration and
                    // stops using shared memory.
                    if (localConnection == false)
                    {
                        videoHandler = null;
                        counterHandler = null;
                    }
                    else
                    {
                        localConnection = false;
                        if (videoRemoteHandler != null)
                        {
                            videoHandler = videoRemoteHandler;
                        }
                    }
                }
                else
                {
                    // reset the counter as the connection was normal at least
                    // once since last failure, not to occasionally switch to remoting
                    if (localConnection == true)
                    {
                        numFailedLocalAttempts = 0;
                    }
                }
                Monitor.Exit(this);
            }
        }

        protected void UpdateClientCounters(int counterIn, int counterOut)
        {
            Monitor.Enter(this);
            handlersUpdatted = false;
            UpdateCounterDelegate theCounterHandler = counterHandler;
            Monitor.Exit(this);

            bool mustBeCalled = false;
            //updating clients
            try
            {                
                //separately, since one of those might be != null
                //and other not
                if ( theCounterHandler != null && counterIn >=0 && counterOut >=0)
                {
                    // Negative counts are never sent to the client.
                    mustBeCalled = !theCounterHandler(counterIn, counterOut);
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::UpdateClientCounters " + e.Message);
                mustBeCalled = true;     
            }
            //Registered clients have changed
            if (mustBeCalled)
            {
                Monitor.Enter(this);
                //setting to null those delegates that threw error
                if (handlersUpdatted == false)
                {
                    // A counter failure drops both handlers, even on a local connection, unless a
                    // registration came in during the call.
                    videoHandler = null;
                    counterHandler = null;
                }
                Monitor.Exit(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUpdateDelegateRegistered()
        {
            // Unlike HaveClients, one handler is enough here and API mode is ignored. The fields
            // are read without the lock.
            return videoHandler != null || counterHandler != null;
        }

        // close shared memory objects
        void CloseDataShare()
        {
            if (dataShare != null)
            {
                dataShare.Dispose();
                dataShare = null;
            }
            if (testShare != null)
            {
                testShare.Dispose();
                testShare = null;
            }
            // Only this path clears localConnection; ClearDataShare leaves it as it is.
            localConnection = false;
        }

        // close shared memory objects, finalizer version
        void ClearDataShare()
        {
            if (dataShare != null)
            {
                dataShare.Dispose();
                dataShare = null;
            }
            if (testShare != null)
            {
                testShare.Dispose();
                testShare = null;
            }
        }

        /// <summary>
        /// runs StartWorking and kills the process if it fails
        /// </summary>
        public void SafeStartWorking()
        {
            try
            {
                StartWorking();
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in StatisticsServer,StatisticsServer::SafeStartWorking " + e.Message);
                // Any exception from the loop ends the whole process, not only this thread.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// driving function for the StatisticsThread work
        /// </summary>
        public void StartWorking()
        {
            //when service starts we don't know number of frames
            // or people who are already there
            int prevCounter = counterIn;
            int prevCounterOut = counterOut;

            byte[] newFrame = null;

            // A camIndex equal to the number of entrances means all entrances. Counters are
            // summed, for example 3 and 5 in give 8, and the frame of the last entrance is used.
            if (m_entrances.Length == m_camIndex)
            {
                int sum = 0;
                // Starting from the current values means nothing is sent at startup unless the
                // counts change or a client registers.
                prevCounter = sum;
                prevCounterOut = sum;

                for (int i = 0; i < m_entrances.Length; i++)
                {
                    prevCounter += m_entrances[i].counter;
                    prevCounterOut += m_entrances[i].counterOut;

                }
                newFrame = m_entrances[m_entrances.Length - 1].currentFrame;
            }
            else
            {
                prevCounter = m_entrances[m_camIndex].counter;
                prevCounterOut = m_entrances[m_camIndex].counterOut;

                newFrame = m_entrances[m_camIndex].currentFrame;
            }

            while (!m_finished && !Utilities.stopWorking)
            {
                // The 100 ms timeout lets the loop notice m_finished and Utilities.stopWorking
                // even when no frame arrives.
                if (updateEvent.WaitOne(100, false) == false || m_finished == true)
                {
                    continue;
                }
                Monitor.Enter(this);

                int counterSum = 0;
                int counterOutSum = 0;

                if (m_entrances.Length == m_camIndex)
                {
                    for (int i = 0; i < m_entrances.Length; i++)
                    {
                        counterSum += m_entrances[i].counter;
                        counterOutSum += m_entrances[i].counterOut;

                    }
                }
                else
                {
                    counterSum = m_entrances[m_camIndex].counter;
                    counterOutSum = m_entrances[m_camIndex].counterOut;
                }

                // handlersUpdatted forces a resend, so a newly registered client gets the counts
                // even when they have not changed.
                if (counterSum != prevCounter || counterOutSum != prevCounterOut 
                    || handlersUpdatted == true)
                {
                    prevCounter = counterSum;
                    prevCounterOut = counterOutSum;

                    // The lock is released before calling the client, which may block in remoting.
                    Monitor.Exit(this);

                    UpdateClientCounters(prevCounter, prevCounterOut);
                }
                else
                {
                    Monitor.Exit(this);
                }
                Monitor.Enter(this);
                if (m_entrances.Length == m_camIndex)
                {
                    newFrame = m_entrances[m_entrances.Length - 1].currentFrame;
                }
                else
                {
                    newFrame = m_entrances[m_camIndex].currentFrame;
                }
                Monitor.Exit(this);

                // we intentionally do not put else here, since even the API
                // can support receiving the video stream
                if (newFrame != null)
                {
                    // This locks the frame array, not this object, so registrations and new frames
                    // are not held up while the frame is sent.
                    Monitor.Enter(newFrame);
                    UpdateClientVideos(newFrame);
                    Monitor.Exit(newFrame);
                }
            }
        }

        /// <summary>
        /// cancels the current thread
        /// </summary>
        public void StopWorking()
        {
            // StartWorking sees this within about 100 ms.
            m_finished = true;
        }
        /// <summary>
        /// allows modifying index after service has been created
        /// </summary>
        /// <param name="index"></param>
        public void SetCamIndex(int index)
        {
            m_camIndex = index;

            // An index equal to the number of entrances switches to all-entrances mode.
            if (index == m_entrances.Length)
            {
                m_isAllEntrances = true;
            }
            else
            {
                m_isAllEntrances = false;
            }
        }

        /// <summary>
        /// return string array of entrances names
        /// </summary>
        /// <returns></returns>
        public string[] GetEntrancesNames()
        {
            string[] names = null;
            List<Utilities.Entrance> entrances = null;
            
            names = new string[Utilities.GetNumberOfEntrances()];
            //used because we can be in API mode and then the global var that stores 
            //entrances will be empty
            entrances = Utilities.LoadEntrances();

            for (int i = 0; i < entrances.Count; i++)
            {
                names[i] = entrances[i].ShortName;
            }

            return names;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseDataShare();
            }
            else
            {
                ClearDataShare();
            }
        }

        public void Dispose()
        {
            Dispose(true); //true: running under close control
            GC.SuppressFinalize(this); //take this object off the finalization queue
        }

        /// <summary>
        /// for thread-safe singleton access
        /// </summary>
        /// <returns></returns>
        static public StatisticsServer Create()
        {
            // An existing singleton is returned as is. An ApplicationException from the
            // constructor is rethrown only when no singleton exists.
            if (singleton != null)
            {
                return singleton;
            }
            
            StatisticsServer single = null;
            try
            {
                single = singleton = new StatisticsServer();
            }
            catch(ApplicationException e)
            {
                if (singleton != null)
                {
                    return singleton;
                }
                else
                {
                    throw e;
                }
            }

            return single;
        }

        #endregion
    }//public class

}//namespace
