using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

using PeopleCounterFunctions;

namespace PeopleCounterService
{
    public partial class StatisticsServer
    {
        // name under which the service publishes the server, and the shared maps of local clients
        public const string ObjectUri = "StatisticsServer";
        public const string VideoMapName = "PeopleCounterServiceVideo";
        public const string TestMapName = "PeopleCounterServiceTest";
        public const int MaxFrameSize = 320 * 240 * 3 + 8;

        /// <summary>
        /// one entrance info per entrance of the settings; frames of 320 by 240 until a client
        /// asks for another resolution
        /// </summary>
        protected StatisticsServer()
        {
            int numberOfEntrances;
            try
            {
                numberOfEntrances = Utilities.GetNumberOfEntrances();
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unable to read the entrances from the settings: " + e.Message);
            }
            m_entrances = new EntranceInfo[numberOfEntrances];
            for (int i = 0; i < numberOfEntrances; i++)
            {
                m_entrances[i] = new EntranceInfo();
                m_entrances[i].camIndex = i;
            }
            getCurrentCameraImage = new GetCurrentCameraImageDelegate[numberOfEntrances];
            updateEvent = new AutoResetEvent(false);
            realResolution = new byte[8];
            dataShareDims = new UInt32[1];
            width = 320;
            height = 240;
            dataShare = new FileMap(VideoMapName, MaxFrameSize);
            testShare = new FileMap(TestMapName, 16);
        }

        /// <summary>
        /// a TCP channel on 127.0.0.1 at the port (0: any free one); the service and its clients
        /// pass each other delegates, so it deserializes fully
        /// </summary>
        public static TcpChannel CreateChannel(int port)
        {
            Hashtable properties = new Hashtable();
            properties["port"] = port;
            properties["bindTo"] = "127.0.0.1";
            properties["machineName"] = "127.0.0.1";
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            return new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider);
        }

        /// <summary>
        /// handshake of a client on this machine: it has written the key into the test map; when
        /// the service reads the same key there, the client's video goes through the shared map
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetLocalConnection(byte[] key)
        {
            DataSharedStatus status = new DataSharedStatus();
            byte elementSize = 0;
            byte[] seen = new byte[key.Length];
            Monitor.Enter(this);
            localConnection = testShare != null && dataShare != null &&
                testShare.Read(seen, new UInt32[] { (UInt32)key.Length }, ref elementSize, ref status) && seen.SequenceEqual(key);
            bool res = localConnection;
            Monitor.Exit(this);
            return res;
        }

        /// <summary>
        /// first and last day of the day statistics stored in the data folder
        /// (Entrance{n}__{yyyy-MM-dd}.dat, outgoing Entrance{n}__-{yyyy-MM-dd}.dat);
        /// both stay as they are when there are none
        /// </summary>
        public void GetStartAndFinishDates(ref DateTime startDate, ref DateTime finishDate)
        {
            string folder = ResourcesDepository.GetString("DataFolder");
            if (!Directory.Exists(folder))
            {
                return;
            }
            DateTime[] days = Directory.GetFiles(folder, "Entrance*__*.dat")
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .Select(f => f.Substring(f.LastIndexOf("__") + 2).TrimStart('-'))
                .Select(d => DateTime.ParseExact(d, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))
                .ToArray();
            if (days.Length > 0)
            {
                startDate = days.Min();
                finishDate = days.Max();
            }
        }
    }
}
