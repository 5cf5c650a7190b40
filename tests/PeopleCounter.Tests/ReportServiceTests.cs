/*
 * Runs the report service end to end over WCF. One class fixture opens the service host once on a
 * loopback address and gives every test the same client channel, while each test starts from an
 * emptied database. Tests send passage reports, shop statuses and renames through that channel.
 * They then read the stored rows back through the repositories and the ImportedReports helpers to
 * check rounding to the hour, height bands, replacement of a stored hour and the ten-second
 * availability window.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ReportService;
using StatisticsGraphicsInfrastructure;
using StatisticsGraphicsInfrastructure.Mappings;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The report service opened by its host program on loopback, called through a WCF client.
    /// </summary>
    public class ReportServiceTests : IClassFixture<ReportServiceTests.Host>
    {
        /// <summary>
        /// xUnit builds this once before the first test of the class and disposes it after the
        /// last, so the host and the channel factory live for the whole class.
        /// </summary>
        public class Host : IDisposable
        {
            /// <summary>
            /// The host and the channel factory both use this address, so the two ends must agree
            /// on it.
            /// </summary>
            public const string Address = "http://127.0.0.1:19201/ReportService";
            ServiceHost host;
            /// <summary>
            /// Plain BasicHttpBinding; the factory is created with the fixture and closed in
            /// Dispose.
            /// </summary>
            readonly ChannelFactory<IvCountReportService> factory = new ChannelFactory<IvCountReportService>(new BasicHttpBinding(), Address);
            public readonly IvCountReportService Client;

            public Host()
            {
                // Mono's ServiceHost.Open leaves an open ambient transaction on its thread, which the
                // tests' own database calls would join: open it on a thread of its own.
                Thread opener = new Thread(() => host = ReportServiceHost.Program.Open(Address));
                opener.Start();
                // Join makes the constructor wait until the opener thread has opened the host and
                // assigned the field, so the channel below is created only against an open host.
                opener.Join();
                Client = factory.CreateChannel();
            }

            public void Dispose()
            {
                // The client factory is closed before the host it talks to.
                factory.Close();
                host.Close();
            }
        }

        readonly IvCountReportService client;

        /// <summary>
        /// xUnit creates a new instance for every test, so the database is cleared before each test
        /// while the host is reused.
        /// </summary>
        public ReportServiceTests(Host host)
        {
            client = host.Client;
            ImportedReports.ClearDatabase();
        }

        /// <summary>
        /// Builds one report for a channel; the entrance name is "Door " plus the channel number,
        /// which the entrance names checked below rely on.
        /// </summary>
        static SPassages Report(string shop, int channel, DateTime time, int incoming, int outgoing, int[] heightsIn, int[] heightsOut)
        {
            return new SPassages { Shop = shop, Entrance = "Door " + channel, EntranceIdx = channel, Time = time, inPassages = incoming, outPassages = outgoing, HeightsIn = heightsIn, HeightsOut = heightsOut };
        }

        /// <summary>
        /// Sorted by name so the assertions can use a fixed order whatever order the service
        /// returns.
        /// </summary>
        static SShop[] Shops(IvCountReportService client)
        {
            return client.GetArrayOfShops().OrderBy(s => s.Name).ToArray();
        }

        [Fact]
        public void ReportedHoursBecomePassagesWithHeightsOfNewAndKnownShops()
        {
            // "Known" exists before any report and "New" does not, so the service must both reuse
            // an existing shop and create a missing one.
            new Repository<Shop>().Add(new Shop { Name = "Known" });

            // Sent at 10:25 and expected to be stored at 10:00, because report times are cut down
            // to the whole hour.
            client.ReportAboutPassages(Report("Known", 1, new DateTime(2010, 3, 1, 10, 25, 0), 3, 2, new[] { 150, 152 }, new[] { 170 }));
            client.ReportAboutPassages(Report("New", 1, new DateTime(2010, 3, 1, 10, 0, 0), 5, 4, new[] { 100 }, new int[0]));
            // Sent at 11:59 and stored at 11:00, on a second channel, which gives the new shop a
            // second entrance.
            client.ReportAboutPassages(Report("New", 2, new DateTime(2010, 3, 1, 11, 59, 0), 1, 0, new int[0], new int[0]));

            Shop[] shops = new Repository<Shop>().GetEntities().OrderBy(s => s.Name).ToArray();
            Assert.Equal(new[] { "Known", "New" }, shops.Select(s => s.Name));
            // Every shop that reported gets LastSendTime close to now; the one-minute margin
            // covers the test's own running time.
            Assert.All(shops, s => Assert.True(DateTime.Now - s.LastSendTime < TimeSpan.FromMinutes(1)));
            Assert.Equal(new[] { "Door 1", "Door 2" }, new Repository<Entrance>().GetEntities().Where(e => e.Shop.Name == "New").OrderBy(e => e.Channel).Select(e => e.Name).ToArray());

            Passage known = ImportedReports.Passages("Known", 1).Single();
            Assert.Equal(new DateTime(2010, 3, 1, 10, 0, 0), known.Time);
            // Heights 150 and 152 land one each in the 146-150 and 151-155 bands, so the sum is 2;
            // the outgoing 170 lands in 166-170.
            Assert.Equal(new[] { 3, 2, 2, 1 }, new[] { known.Incoming, known.Outgoing, known.Heights.I146_150 + known.Heights.I151_155, known.Heights.O166_170 });
            Assert.Equal(1, ImportedReports.Passages("New", 1).Single().Heights.I96_100);
            Assert.Equal(new DateTime(2010, 3, 1, 11, 0, 0), ImportedReports.Passages("New", 2).Single().Time);
        }

        [Fact]
        public void HeightsAreCountedInBandsFrom80To215AndOthersDropped()
        {
            // Pairs around each band edge. 79 and 216 fall outside 80-215 and are dropped. 80 and
            // 85 share the first band, 86 and 90 the second, and 91 is alone in the third. 210
            // lands in 206-210, and 211 and 215 in the last band.
            int[] heights = { 79, 80, 85, 86, 90, 91, 210, 211, 215, 216 };
            client.ReportAboutPassages(Report("Shop", 1, new DateTime(2010, 3, 1, 10, 0, 0), 10, 10, heights, heights));

            Heights h = ImportedReports.Passages("Shop", 1).Single().Heights;
            Assert.Equal(new[] { 2, 2, 1, 1, 2 }, new[] { h.I80_85, h.I86_90, h.I91_95, h.I206_210, h.I211_215 });
            Assert.Equal(new[] { 2, 2, 1, 1, 2 }, new[] { h.O80_85, h.O86_90, h.O91_95, h.O206_210, h.O211_215 });
        }

        [Fact]
        public void AReportForAStoredHourReplacesItsCountsAndHeights()
        {
            client.ReportAboutPassages(Report("Shop", 1, new DateTime(2010, 3, 1, 10, 5, 0), 4, 3, new[] { 100, 100 }, new[] { 120 }));
            // 10:05 and 10:50 both round to 10:00, so the second report replaces the first instead
            // of adding to it: counts become 7/6 and the earlier heights 100 and 120 are gone.
            client.ReportAboutPassages(Report("Shop", 1, new DateTime(2010, 3, 1, 10, 50, 0), 7, 6, new[] { 180 }, new[] { 190 }));

            Passage passage = ImportedReports.Passages("Shop", 1).Single();
            Assert.Equal(new[] { 7, 6, 0, 1, 0, 1 }, new[] { passage.Incoming, passage.Outgoing, passage.Heights.I96_100, passage.Heights.I176_180, passage.Heights.O116_120, passage.Heights.O186_190 });

            // A stored hour without a Heights row gets one.
            new Repository<Passage>().GetSession().CreateSQLQuery("DELETE FROM Heights").ExecuteUpdate();
            // The counts become 8, and the new Heights row holds only this report's 150 readings.
            client.ReportAboutPassages(Report("Shop", 1, new DateTime(2010, 3, 1, 10, 0, 0), 8, 8, new[] { 150 }, new[] { 150 }));

            passage = ImportedReports.Passages("Shop", 1).Single();
            Assert.Equal(new[] { 8, 1, 1 }, new[] { passage.Incoming, passage.Heights.I146_150, passage.Heights.O146_150 });
        }

        [Fact]
        public void AShopIsAvailableWhenItsStatusCameInTheLastTenSeconds()
        {
            // The status call marks "Heard" as checked now; "Silent" is added straight to the
            // database with no check time, so it reads as not available.
            client.SetShopStatus(new SShop { Name = "Heard" });
            new Repository<Shop>().Add(new Shop { Name = "Silent" });

            Assert.Equal(new[] { "Heard:Avalible", "Silent:NotAvalible" }, Shops(client).Select(s => s.Name + ":" + s.Status));
            Assert.True(DateTime.Now - new ShopService(new Repository<Shop>()).GetShopByName("Heard").LastCheckTime < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void AvailabilityEndsTenSecondsAfterTheLastStatus()
        {
            // A8 is well inside the ten-second window. B10 is already ten seconds old when added
            // and older by the time the service checks, so it falls outside.
            new Repository<Shop>().Add(new Shop { Name = "A8", LastCheckTime = DateTime.Now.AddSeconds(-8) });
            new Repository<Shop>().Add(new Shop { Name = "B10", LastCheckTime = DateTime.Now.AddSeconds(-10) });

            Assert.Equal(new[] { "A8:Avalible", "B10:NotAvalible" }, Shops(client).Select(s => s.Name + ":" + s.Status));
        }

        [Fact]
        public void ChangeShopNameRenamesTheShop()
        {
            new Repository<Shop>().Add(new Shop { Name = "Old" });

            client.ChangeShopName("Old", "Renamed");

            Assert.Equal(new[] { "Renamed" }, new Repository<Shop>().GetEntities().Select(s => s.Name).ToArray());
        }

        [Fact]
        public void PlainOperationsEchoTheirArguments()
        {
            // Each reply is the argument after a fixed prefix, with "avalible" spelled as the
            // service spells it.
            Assert.Equal("Service is avalible: ping", client.TestMetod("ping"));
            Assert.Equal("You entered: 7", client.GetData(7));
            // With BoolValue true the service appends "Suffix"; with false the string comes back
            // unchanged.
            Assert.Equal("Hi Suffix", client.GetDataUsingDataContract(new CompositeType { BoolValue = true, StringValue = "Hi " }).StringValue);
            Assert.Equal("Hi ", client.GetDataUsingDataContract(new CompositeType { BoolValue = false, StringValue = "Hi " }).StringValue);
        }
    }
}
