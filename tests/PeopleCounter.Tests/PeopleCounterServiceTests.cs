/*
 * Runs CounterService inside the test process and talks to it through ReceiverServer clients. Each
 * client's video delegate appends a frame's width, height and byte length to frames, and its
 * counter delegate appends the in and out counts to counters. Updates reach the delegates through
 * the form, so every wait pumps its messages with Application.DoEvents. The constructor writes
 * three entrances into the encrypted settings, clears StatisticsServer's private singleton and
 * starts the service. Dispose restores the unread-frame limit, disposes the clients and stops the
 * service unless a test already did.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using PeopleCounterFunctions;
using PeopleCounterService;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The counting service runs in the test with its stand-in engines on the remoting port of the
    /// library's resources; clients reach it through ReceiverServer over TCP on 127.0.0.1.
    /// </summary>
    public class PeopleCounterServiceTests : TestFolder
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        // writes to the shared map that the client leaves unread before the service falls back
        static readonly FieldInfo MaxUnread = typeof(StatisticsServer).GetField("maxNumFailedLocalAttempts", Hidden);
        readonly CounterService service = new CounterService();
        readonly Form form = new Form();
        readonly List<int[]> counters = new List<int[]>();
        readonly List<int[]> frames = new List<int[]>();
        readonly List<ReceiverServer> clients = new List<ReceiverServer>();
        bool running;

        public PeopleCounterServiceTests()
        {
            WriteSettings("Main door", "Back door", "Garage");
            // Nulling the private singleton field before StartWorking keeps a server object from
            // an earlier test out of this one.
            typeof(StatisticsServer).GetField("singleton", Hidden).SetValue(null, null);
            service.StartWorking();
            running = true;
            // Reading Handle creates the form's window, which has to exist before clients hand
            // updates to it.
            Assert.NotEqual(IntPtr.Zero, form.Handle);
        }

        public override void Dispose()
        {
            // The limit is static, so the value 5 that two tests set would otherwise carry over to
            // later tests.
            MaxUnread.SetValue(null, 100);
            clients.ForEach(c => c.Dispose());
            // running is false when a test stopped the service itself, so the service isn't
            // stopped twice.
            if (running)
                StopService();
            form.Dispose();
            base.Dispose();
        }

        static void WriteSettings(params string[] names)
        {
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Enabled", "False");
            Blowfish_NET.BlowfishSimple crypter = new Blowfish_NET.BlowfishSimple(SettingsKey);
            XmlDocument settings = new XmlDocument();
            // settings.xml is kept as Blowfish-encrypted text under SettingsKey; it is decrypted,
            // edited as XML and encrypted back.
            settings.LoadXml(crypter.Decrypt(File.ReadAllText("settings.xml")));
            XmlNode first = settings.SelectSingleNode("/CounterParameters/Entrances/Entrance");
            for (int i = 0; i < names.Length; i++)
            {
                // The first Entrance element becomes index 0, and each further name gets a deep
                // clone of it appended to the same parent. Three names therefore give entrances 0,
                // 1 and 2 with the same settings apart from the short name.
                XmlElement entrance = i == 0 ? (XmlElement)first : (XmlElement)first.ParentNode.AppendChild(first.CloneNode(true));
                entrance.SetAttribute("index", i.ToString());
                entrance.SelectSingleNode("Description/ShortName").InnerText = names[i];
            }
            File.WriteAllText("settings.xml", crypter.Encrypt(settings.OuterXml));
        }

        static StatisticsServer Server
        {
            get { return StatisticsServer.Create(); }
        }

        ReceiverServer Connect(int camIndex, bool video = true)
        {
            // Without video the delegate is null, so such a client gets counters only. Both lists
            // are locked because the test reads them while updates arrive.
            ReceiverServer client = new ReceiverServer(form,
                video ? (p, w, h) => { lock (frames) frames.Add(new[] { w, h, p.Length }); return true; } : (UpdateVideoDelegate)null,
                (i, o) => { lock (counters) counters.Add(new[] { i, o }); return true; }, camIndex, null, null, null, null);
            clients.Add(client);
            Assert.True(client.ConnectToStatisticsServer());
            return client;
        }

        /// <summary>
        /// Runs the form's messages (the clients hand their updates to it) until the condition holds.
        /// </summary>
        static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more after the loop, so a timeout fails the test
            // instead of returning quietly.
            Assert.True(condition());
        }

        static void Pause(int milliseconds)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            // Waiting through WaitFor rather than Thread.Sleep keeps the form's messages flowing,
            // so updates aren't held up during the pause.
            WaitFor(() => DateTime.Now >= until);
        }

        // the service's loop may be handing an update to the form while it stops
        void StopService()
        {
            Thread stop = new Thread(service.StopWorking);
            stop.Start();
            // The test thread keeps pumping messages while the stop runs on its own thread. An
            // update the loop is handing over can then be delivered, and StopWorking can return.
            WaitFor(() => !stop.IsAlive);
            running = false;
        }

        int[] LastCounters()
        {
            lock (counters)
                return counters.LastOrDefault();
        }

        int[] LastFrame()
        {
            lock (frames)
                return frames.LastOrDefault();
        }

        // stops the counting of every entrance once each has counted someone in
        void FreezeCounts(ReceiverServer client)
        {
            WaitFor(() => Enumerable.Range(0, 3).All(i => Server.GetIn(i) > 0));
            for (int i = 0; i < 3; i++)
                client.SetIsCalc(false, i);
            // The pause lets updates already on their way arrive before the test compares the
            // frozen values.
            Pause(600);
        }

        [Fact]
        public void ServiceServesAdvancingCountersOfItsEntrancesUntilStopped()
        {
            ReceiverServer client = Connect(0);

            Assert.Equal(new[] { "Main door", "Back door", "Garage" }, client.GetEntrancesNames());
            WaitFor(() => LastCounters() != null);
            int[] first = LastCounters();
            // Both in and out have to grow past the first values seen, so the counters advance
            // rather than repeat.
            WaitFor(() => LastCounters()[0] > first[0] && LastCounters()[1] > first[1]);

            StopService();
            // After the stop nothing listens on the remoting port: a plain TCP connection is
            // refused and a new client can't connect.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", Convert.ToInt32(ResourcesDepository.GetString("RemotingPort"))));
            Assert.False(new ReceiverServer(form, null, (i, o) => true, 0, null, null, null, null).ConnectToStatisticsServer());
            ChannelServices.UnregisterChannel(ChannelServices.GetChannel("tcp"));
        }

        [Fact]
        public void ClientGetsTheCountersOfTheChosenEntrance()
        {
            ReceiverServer client = Connect(1);
            FreezeCounts(client);

            // Entrance 1's counts are frozen, so the last update must equal the server's in and
            // out for index 1.
            WaitFor(() => LastCounters() != null && LastCounters().SequenceEqual(new[] { Server.GetIn(1), Server.GetOut(1) }));
            Assert.Equal(Server.GetIn(1), client.GetIn(1));
        }

        [Fact]
        public void AllEntrancesGiveTheSumOfTheirCounters()
        {
            ReceiverServer client = Connect(0);
            FreezeCounts(client);

            // Index 3 lies past the three entrances 0 to 2 and selects all of them.
            client.SetCamIndex(3);

            int[] sum = { Enumerable.Range(0, 3).Sum(i => Server.GetIn(i)), Enumerable.Range(0, 3).Sum(i => Server.GetOut(i)) };
            // The sum has to differ from entrance 0 alone, or the wait could pass on the counters
            // the client was already showing.
            Assert.NotEqual(sum[0], Server.GetIn(0));
            WaitFor(() => LastCounters().SequenceEqual(sum));
        }

        [Fact]
        public void LocalClientGetsFramesThroughTheSharedMapAtTheAskedResolution()
        {
            ReceiverServer client = Connect(2);
            Assert.True(client.IsLocalConnection());
            // Frames start at 320 by 240 with three bytes per pixel: 320*240*3 = 230400 bytes.
            WaitFor(() => LastFrame() != null && LastFrame().SequenceEqual(new[] { 320, 240, 320 * 240 * 3 }));

            client.SetDesiredResolution(160, 120);

            WaitFor(() => LastFrame().SequenceEqual(new[] { 160, 120, 160 * 120 * 3 }));
            int seen = frames.Count;
            // Waits for at least four further frames, then checks that each is 160 by 120 (57600
            // bytes), so no frame at the old size follows the change.
            WaitFor(() => frames.Count > seen + 3);
            lock (frames)
                Assert.All(frames.Skip(seen), f => Assert.Equal(new[] { 160, 120, 160 * 120 * 3 }, f));
        }

        [Fact]
        public void FramesLeftUnreadInTheSharedMapComeOverRemotingInstead()
        {
            MaxUnread.SetValue(null, 5);
            ReceiverServer client = Connect(0);
            WaitFor(() => LastFrame() != null);

            // the client stops reading the shared map
            ((DataSharedThread)typeof(ReceiverServer).GetField("dataSharedThread", Hidden).GetValue(client)).StopWorking();
            Pause(300);
            int seen = frames.Count;

            // With the shared map left unread past the limit of 5, frames keep arriving. The
            // server no longer counts the connection as local, so the frames now come over
            // remoting.
            WaitFor(() => frames.Count > seen + 3);
            Assert.False((bool)typeof(StatisticsServer).GetField("localConnection", Hidden).GetValue(Server));
        }

        [Fact]
        public void ClientOptionsReachTheServiceAndItsEngines()
        {
            ReceiverServer client = Connect(0);
            WaitFor(() => LastFrame() != null && Server.GetIn(0) > 0);

            client.SetIsCalc(false, 0);
            // The setting reaches the server before SetIsCalc returns. After 300 ms, entrance 0
            // stays at its value while entrance 1 still advances.
            Assert.False(Server.GetIsCalc(0));
            Pause(300);
            int stopped = client.GetIn(0), other = client.GetIn(1);
            WaitFor(() => client.GetIn(1) > other);
            Assert.Equal(stopped, client.GetIn(0));

            client.SetIsWriteVideo(false, 0);
            Assert.False(Server.GetIsWriteVideo(0));
            // The 400 ms pause lets frames already sent arrive; after that, no frame may come in
            // the following second.
            Pause(400);
            int seen = frames.Count;
            Pause(1000);
            Assert.Equal(seen, frames.Count);

            client.SetDrawGrid(true);
            client.SetShowCounters(true);
            Assert.True(Server.GetDrawGrid());
            Assert.True(client.GetShowCounters());
            // 160*120*3 = 57600 bytes, which is one frame at the asked size.
            Assert.Equal(160 * 120 * 3, client.GetCurrentImage(160, 120, 2).Length);
            Assert.True(client.IsUpdateDelegateRegistered());

            Directory.CreateDirectory("Data");
            File.WriteAllText("Data/Entrance1__2026-03-02.dat", "");
            File.WriteAllText("Data/Entrance2__-2026-01-15.dat", "");
            DateTime start = DateTime.MinValue, finish = DateTime.MinValue;
            // The dates come from the names of the .dat files in Data: start gets the earliest,
            // finish the latest.
            client.GetStartAndFinishDates(ref start, ref finish);
            Assert.Equal(new[] { new DateTime(2026, 1, 15), new DateTime(2026, 3, 2) }, new[] { start, finish });
        }

        [Fact]
        public void ApiClientGetsCountersOnly()
        {
            ReceiverServer client = new ReceiverServer(form, null, (i, o) => { lock (counters) counters.Add(new[] { i, o }); return true; }, 0, null, null, null, null);
            clients.Add(client);

            // An API client connects without a video delegate. The server marks the connection as
            // API and not local, and only counters arrive.
            Assert.True(client.ConnectToStatisticsServerAPI());

            Assert.True(Server.GetIsApi());
            Assert.False(client.IsLocalConnection());
            WaitFor(() => LastCounters() != null && LastCounters()[0] > 0);
            Assert.Empty(frames);
        }

        [Fact]
        public void ApiClientAfterALocalVideoClientKeepsItsCountersPastTheUnreadFrameLimit()
        {
            MaxUnread.SetValue(null, 5);
            ReceiverServer local = Connect(0);
            WaitFor(() => LastFrame() != null);
            // The local video client leaves before the API client joins, so frames could pile up
            // unread while only the API client is connected.
            local.Disconnect();
            ReceiverServer api = new ReceiverServer(form, null, (i, o) => { lock (counters) counters.Add(new[] { i, o }); return true; }, 0, null, null, null, null);
            clients.Add(api);
            Assert.True(api.ConnectToStatisticsServerAPI());

            // more than 5 frames at four a second
            Pause(3000);
            // Cleared after the pause, so the wait needs a counter update sent after more than
            // five frames went unread (3 s at four a second is 12). The update delegate is still
            // registered after that.
            counters.Clear();
            WaitFor(() => LastCounters() != null);
            Assert.True(Server.IsUpdateDelegateRegistered());

            frames.Clear();
            // A new local client still gets the shared map and frames afterwards.
            Assert.True(Connect(1).IsLocalConnection());
            WaitFor(() => LastFrame() != null);
        }

        [Fact]
        public void ClientThatDisconnectsIsDroppedAndTheServiceGoesOn()
        {
            ReceiverServer client = Connect(0);
            WaitFor(() => LastCounters() != null);

            client.Disconnect();

            // Disconnect makes the server drop the client's update delegate. A client connecting
            // afterwards still gets counters, so the service kept running.
            WaitFor(() => !Server.IsUpdateDelegateRegistered());
            counters.Clear();
            Connect(1);
            WaitFor(() => LastCounters() != null);
        }

        [Fact]
        public void ReportOfTheStatisticsThreadReachesTheClientsDelegates()
        {
            List<string> parts = new List<string>();
            List<int> progress = new List<int>();
            int[] complete = null;
            bool sent = false;
            ReceiverServer client = new ReceiverServer(form, null, (i, o) => true, 0,
                p => progress.Add(p), (i, o) => complete = new[] { i, o }, (r, t, e) => parts.Add(r), () => sent = true);
            clients.Add(client);
            Assert.True(client.ConnectToStatisticsServer());
            // as the service holds it: a proxy over the TCP channel
            ObjRef reference = RemotingServices.Marshal(client, "ReportClient");
            // Connecting to the marshalled object by URL gives a proxy, so StatisticsThread's
            // callbacks cross the TCP channel as they would from the service.
            ReceiverServer remote = (ReceiverServer)RemotingServices.Connect(typeof(ReceiverServer),
                "tcp://127.0.0.1:" + ResourcesDepository.GetString("RemotingPort") + "/ReportClient");
            StatisticsThread thread = new StatisticsThread();
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // Today's statistics hold one incoming entry of 3 and one outgoing entry of 1 at
            // different times. The asserts below expect totals of 3 and 1, and a report row with 3
            // in and 0 out at the first time.
            thread.SetDaysStatisticsArray(new[] { today + ":00-00-01 3\r\n" }, new[] { today + ":00-00-02 1\r\n" });
            thread.SetSelectedCamIndex(false, 0);

            thread.SetReportGenerationCallbacks(remote.UpdateReportProgress, remote.ReportComplete, remote.SetReport, remote.ReportSendingComplete);
            // The assertions after GenerateReport expect its callbacks to have run by the time it
            // returns: progress 50 then 100, one report part and the sending flag set.
            thread.GenerateReport();

            // Disconnect withdraws the marshalled client from remoting, so a later test can
            // marshal under ReportClient again.
            RemotingServices.Disconnect(client);
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.Contains(today + ":00-00-01 3 0", parts.Single());
            Assert.Equal(new[] { 3, 1 }, complete);
            Assert.True(sent);
        }
    }
}
