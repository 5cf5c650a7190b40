/*
 * Checks the report download path end to end, and the schedule that decides when it runs.
 * WorkingThread is started on its own thread against the local POP3 mailbox, and the test waits
 * until the attached count files have become Passage rows. It then stops the worker and checks the
 * mailbox, the database, the shop's last send time and the incoming folder. The schedule tests
 * call ReportWorker.IsItTimeToReceiveReports after setting the last check time by hand. Every test
 * relies on the constructor clearing ReportWorker's cached static schedule, since otherwise the
 * XML settings a test writes are not read again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PeopleCounterFunctions;
using PeopleCounterMailDownloader;
using StatisticsGraphicsInfrastructure;
using StatisticsGraphicsInfrastructure.Mappings;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// Needs the database and the local POP3 server.
    /// </summary>
    public class MailDownloaderTests : TestFolder
    {
        public MailDownloaderTests()
        {
            // As after a service start, the schedule settings are read anew.
            object parameters = typeof(ReportWorker).GetField("reportParams", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            parameters.GetType().GetField("paramsValid").SetValue(parameters, false);
            // A last check at DateTime.MinValue lies before any interval or listed time, so the
            // worker's first round treats reports as due.
            ReportWorker.SetLastReportCheckTime(DateTime.MinValue, true);
        }

        [Fact]
        public void WorkingThreadDownloadsTheReportMailsAndImportsThem()
        {
            EmptyMailbox();
            ImportedReports.ClearDatabase();
            // The count file name carries shop MallX and counter 1, and its two lines are the
            // incoming and outgoing counts asserted below as 15 and 9. The time file's content is
            // what ends up as the shop's LastSendTime.
            File.WriteAllText("MallX-1__20100315_100000__20100315_110000.dat.count", "15\r\n9\r\n");
            File.WriteAllText("MallX_20100315110500.time", "20100315110500");
            File.WriteAllText("MallX-2__20100315_100000__20100315_110000.dat.count", "4\r\n2\r\n");
            DeliverMail("first", "MallX-1__20100315_100000__20100315_110000.dat.count", "MallX_20100315110500.time");
            DeliverMail("second", "MallX-2__20100315_100000__20100315_110000.dat.count");
            // ManualSetting False selects the interval schedule, and Shared/Folder is the folder
            // the worker saves the attachments into.
            foreach (string[] setting in new[] { new[] { "Enabled", "True" }, new[] { "Email/Enabled", "True" }, new[] { "Email/POPServer", "localhost" },
                new[] { "Email/Username", "reports" }, new[] { "Email/Password", "secret" }, new[] { "Shared/Folder", Path.Combine(Folder, "incoming") },
                new[] { "ReportTimes/ManualSetting", "False" } })
                XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/" + setting[0], setting[1]);

            WorkingThread worker = new WorkingThread();
            Thread thread = new Thread(worker.StartWorking);
            thread.Start();
            // Polls every 500 ms for at most 60 rounds, about 30 seconds, until both count files
            // are imported. A timeout isn't asserted here; it shows up in the checks after the
            // stop.
            for (int i = 0; i < 60 && new Repository<Passage>().GetEntities().Count() < 2; i++)
                Thread.Sleep(500);
            worker.StopWorking();
            // The 30 second bound on Join fails the test when StopWorking doesn't end the worker's
            // loop.
            Assert.True(thread.Join(30000));

            // The mails are deleted after download, and the saved attachments are gone from the
            // shared folder after import.
            Assert.Equal(0, MailsInMailbox());
            Assert.Equal(new[] { 15, 9 }, ImportedReports.Passages("MallX", 1).Select(p => new[] { p.Incoming, p.Outgoing }).Single());
            Assert.Equal(new[] { 4, 2 }, ImportedReports.Passages("MallX", 2).Select(p => new[] { p.Incoming, p.Outgoing }).Single());
            Assert.Equal(new DateTime(2010, 3, 15, 11, 5, 0), new ShopService(new Repository<Shop>()).GetShopByName("MallX").LastSendTime);
            Assert.Empty(Directory.GetFiles("incoming"));
        }

        [Fact]
        public void ReportsAreDueWhenTheIntervalHasPassedSinceTheLastCheck()
        {
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting", "False");
            // With a two hour interval, a check one hour ago passed with true is not yet due, and
            // the same time passed with false is due. A check three hours ago is due because 3
            // exceeds 2.
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/IntervalHours", "2");

            ReportWorker.SetLastReportCheckTime(DateTime.Now.AddHours(-1), true);
            Assert.False(ReportWorker.IsItTimeToReceiveReports());
            ReportWorker.SetLastReportCheckTime(DateTime.Now.AddHours(-1), false);
            Assert.True(ReportWorker.IsItTimeToReceiveReports());
            ReportWorker.SetLastReportCheckTime(DateTime.Now.AddHours(-3), true);
            Assert.True(ReportWorker.IsItTimeToReceiveReports());
        }

        [Fact]
        public void ReportsAreDueWhenAManualTimeHasPassedSinceTheLastCheck()
        {
            XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting", "True");
            XmlFunctions.SetXMLParameter("TimeList", "00:00, 23:59");

            // With a check one minute before today's midnight, the 00:00 time has passed since the
            // check, so reports are due. With a check one second after midnight, 00:00 lies before
            // the check and 23:59 is still ahead, so they aren't.
            ReportWorker.SetLastReportCheckTime(DateTime.Today.AddMinutes(-1), true);
            Assert.True(ReportWorker.IsItTimeToReceiveReports());
            ReportWorker.SetLastReportCheckTime(DateTime.Today.AddSeconds(1), true);
            Assert.False(ReportWorker.IsItTimeToReceiveReports());
        }
    }
}
