using System;
using System.Threading;
using System.Runtime.InteropServices;

using PeopleCounterFunctions;

namespace PeopleCounterService
{
    public sealed class DataSharedThread
    {
        [return : MarshalAs(UnmanagedType.U1)]
        public delegate bool GetValue();
        public delegate void InformReceiver(); 

        private UpdateVideoDelegate videoUpdatter;
        private IDataShared dataShare;

        private GetValue isConnected;
        private GetValue isLocal;
        private InformReceiver iExit;

        private bool exit;

        public DataSharedThread(UpdateVideoDelegate _videoUpdatter, IDataShared _dataShare,
            GetValue _isConnected, GetValue _isLocal, InformReceiver _iExit)
        {
           videoUpdatter = _videoUpdatter;
           dataShare = _dataShare;
           isConnected = _isConnected;
           isLocal = _isLocal;
           iExit = _iExit;
           this.exit = false;
        }

        /// <summary>
        /// driving function for reading the video from the shared memory
        /// </summary>
        public void StartWorking()
        {
            if (dataShare == null || videoUpdatter == null ||
                isConnected == null || isLocal == null)
            {
                Log.UpdateDevLog("DataShareThread::StartWorking(). Unable to start as some of given delegates are null");
                // iExit is not called on this early return, only after the loop has run.
                return;
            }
            
            UInt32[] expectedDims = new UInt32[1];
            // 320 * 240 * 3 = 230400 bytes, the largest frame expected.
            expectedDims[0] = 320 * 240 * 3; // this is the max size we can expect
            // dims is the same array as expectedDims, so Read overwrites the expected size with
            // the size the writer reported.
            UInt32[] dims = expectedDims;

            byte logImageType = 1;

            // pixels plus width and height of the image
            int bufferSize = StatisticsServer.MaxFrameSize;

            byte[] data = new byte[bufferSize];
            byte[] resolution = new byte[4 * 2]; //height + width of the mat
            {
                bool success = false;
                try
                {
                    // The delegates are asked again on every pass, so the loop ends once the
                    // client disconnects, the connection is no longer local, or StopWorking is
                    // called.
                    while (isConnected() && isLocal() && !exit)
                    {
                        DataSharedStatus status = new DataSharedStatus(); 

                        if (dataShare.IsDataNew(ref status))
                        {
                            // new data has been thrown via shared memory
                            success = dataShare.Read(data, resolution, dims,
                                ref logImageType, ref status);
                            // The reported size is logImageType times the product of dims. With
                            // the writer's type 1 and dims {230408}, that is 230408. A failed read
                            // or a size that does not match data plus the 8 resolution bytes
                            // reallocates data to size minus 8 and reads again.
                            bufferSize = logImageType;
                            for (int i = 0; i < dims.Length; i++)
                            {
                                bufferSize = bufferSize * (int)dims[i];
                            }
                            if (!success || bufferSize != (data.Length + resolution.Length))
                            {
                                // error drive memeory is too small
                                data = new byte[bufferSize - 8];
                                success = dataShare.Read(data, resolution, dims,
                                    ref logImageType, ref status);
                                if (!success)
                                {
                                    Log.UpdateDevLog(String.Format(
                                        "DataShareThread::StartWorking(). Unable to read from shared memory wth error: {0}", status));
                                    break;
                                }
                                // check the dimensions of the read data. Expected dimension is 1; in this case
                                // the parameter dims correspond to the number of dims of the data array.
                                // each value of this array corresponds to the array size dimension
                                if (dims.Length != 1)
                                {
                                    Log.UpdateDevLog(String.Format(
                                        "DataShareThread::StartWorking(). Dimension of read data is {0}. Expected: 1", dims.Length));
                                    break;
                                }

                            }
                            // vs specific, because the last number in the data array corresponds
                            // to its size. res will be 4 byte
                            int width = resolution[3] + resolution[2] * 256 + resolution[1] * 256 * 256 + resolution[0] * 256 * 256 * 256;
                            int height = resolution[7] + resolution[6] * 256 + resolution[5] * 256 * 256 + resolution[4] * 256 * 256 * 256;

                            // send data to USF
                            videoUpdatter(data, width, height);
                        }

                        // rest for the thread some time not to overload it 
                        if (!exit)
                        {
                            // This 10 ms pause sets the polling rate of the shared memory.
                            Thread.Sleep(10);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.UpdateDevLog(String.Format(
                        "The following exception was generated in DataShareThread::StartWorking(): {0}", e.Message));
                }
                finally
                {
                    // clear GUI stuff in the main thread
                    if (iExit != null)
                        iExit();
                }
            }
        }

        /// <summary>
        /// cancels the current thread
        /// </summary>
        public void StopWorking()
        {
            exit = true;
        }
    }
}
