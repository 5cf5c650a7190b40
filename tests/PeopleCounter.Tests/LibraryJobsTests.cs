/*
 * Exercises the PeopleCounterFunctions jobs against real files, a local SMTP server and real
 * processes. It covers the report mail and shared-folder copy, encrypted daily statistics, chunked
 * report generation, calibration and camera parameters read from the settings file, video
 * housekeeping and the mail downloader service. The constructor clears ReportWorker's cached
 * settings and sets shop ID 7, so report names begin with "7-" and each test sees the settings it
 * wrote just before. All settings changes go through XmlFunctions, and the code under test reads
 * them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The report mail needs the local SMTP server (tests/smtp/start.sh).
    /// </summary>
    public class LibraryJobsTests : TestFolder
    {
        /// <summary>
        /// Each message the local SMTP server receives lands as a file under the new subfolder.
        /// </summary>
        const string SmtpMailbox = "/tmp/pc-smtp/Maildir";

        public LibraryJobsTests()
        {
            // Settings are read anew, as after a service start, from a settings file made from the template.
            object parameters = typeof(ReportWorker).GetField("reportParams", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            parameters.GetType().GetField("paramsValid").SetValue(parameters, false);
            XmlFunctions.SetXMLParameter("/CounterParameters/ShopID", "7");
            // The thread culture decides number formats, such as the comma in "1234,25" further
            // down.
            CultureManager.SetCurrentThreadCulture(Thread.CurrentThread);
        }

        [Fact]
        public void ReportGoesOutByMailAndIsCopiedToTheSharedFolder()
        {
            // Empties the mailbox so that Single below finds only this test's message.
            foreach (string sub in new[] { "new", "cur" })
                if (Directory.Exists(Path.Combine(SmtpMailbox, sub)))
                    foreach (string file in Directory.GetFiles(Path.Combine(SmtpMailbox, sub)))
                        File.Delete(file);
            // NumberOfAttempts set to 1 keeps a failed send from being retried.
            foreach (string[] setting in new[] { new[] { "Email/Enabled", "True" }, new[] { "Email/From", "counter@localhost" }, new[] { "Email/To", "office@localhost" },
                new[] { "Email/SMTPServer", "127.0.0.1" }, new[] { "Email/NumberOfAttempts", "1" }, new[] { "Shared/Enabled", "True" }, new[] { "Shared/Folder", Path.Combine(Folder, "shared") } })
                XmlFunctions.SetXMLParameter("/CounterParameters/Reports/" + setting[0], setting[1]);
            string report = Path.Combine(Folder, "7-1__20090101_100000__20090101_110000.dat");
            File.WriteAllText(report, "2009-01-01:10-00-00 5 3\r\n");

            ReportWorker.SendEmailAndCopyReport(new[] { report }, DateTime.Now, DateTime.Now);
            // Sending runs on its own thread, so the test must wait for it before reading the
            // mailbox and the log.
            ReportWorker.WaitForEmailThread();

            Assert.Equal("2009-01-01:10-00-00 5 3\r\n", File.ReadAllText(Path.Combine("shared", Path.GetFileName(report))));
            Assert.Contains(ResourcesDepository.GetString("SharedFolderReportCopied"), Log.DecryptAdmLog());
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(SmtpMailbox, "new")).Single());
            Assert.Contains("Subject: " + Path.GetFileName(report), mail);
            // Quotes are removed because the attachment's filename parameter may be quoted.
            Assert.Contains("filename=" + Path.GetFileName(report), mail.Replace("\"", ""));
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("2009-01-01:10-00-00 5 3\r\n")), mail);
            // The mailed report is closed again, so it can be written.
            File.WriteAllText(report, "");
        }

        [Fact]
        public void ReportMailWithSslAndNoAuthenticationIsNotSentInClear()
        {
            foreach (string[] setting in new[] { new[] { "From", "counter@localhost" }, new[] { "SMTPServer", "127.0.0.1" }, new[] { "NumberOfAttempts", "1" },
                new[] { "Authentication", "False" }, new[] { "EnableSSL", "True" } })
                XmlFunctions.SetXMLParameter("/CounterParameters/Reports/Email/" + setting[0], setting[1]);

            // The local server offers no TLS.
            Assert.False(EmailWorker.SendEmail("office@localhost", "report", "Please see the attachment.", null));
        }

        [Fact]
        public void DailyStatisticsAreSavedEncryptedAndLoadedBack()
        {
            // The first line is the day's header and the second is a record with one count.
            string day = "2009-01-01:10-00-00\r\n2009-01-01:10-05-00 4\r\n";
            Directory.CreateDirectory("Data");
            string file = "Data/Entrance1__" + DateStringConverter.GetCurrentFormattedDate(DateTime.Now) + ".dat";
            // Encrypted with the data password under today's name for entrance index 0, so
            // LoadStatistics(0) picks it up.
            File.WriteAllText(file, Encrypt(Utilities.GetEncodePassword(Utilities.PasswordType.DATA_PASSWORD), day));
            StatisticsThread counter = new StatisticsThread();
            counter.LoadStatistics(0);
            // The folder is removed after loading, so the file checked below can only come from
            // SaveStatistics.
            Directory.Delete("Data", true);

            counter.SaveStatistics();
            StatisticsThread office = new StatisticsThread();
            office.LoadStatistics(0);

            // The saved file lacks the record's time in plain text, so it was written encrypted; a
            // second thread still decrypts it to the same text.
            Assert.DoesNotContain("10-05-00", File.ReadAllText(file));
            Assert.Equal(day, office.GetDayStatistics());
        }

        [Fact]
        public void ReportIsStreamedInChunksWithItsTotals()
        {
            string now = DateStringConverter.GetCurrentFormattedTime(DateTime.Now);
            string midnight = DateStringConverter.GetCurrentFormattedTime(DateTime.Now.Date);
            string yesterday = DateStringConverter.GetCurrentFormattedTime(DateTime.Now.AddDays(-1));
            StatisticsThread statistics = new StatisticsThread();
            // Forces 16-character chunks so that even this short report is split several times.
            typeof(StatisticsThread).GetField("sendBufferSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(statistics, 16);
            // The incoming day holds the midnight header, a record from yesterday with 9 and a
            // record from now with 3. The outgoing day holds a record from now with 2.
            statistics.SetDaysStatisticsArray(new[] { midnight + "\r\n" + yesterday + " 9\r\n" + now + " 3\r\n" }, new[] { now + " 2\r\n" });
            List<int> progress = new List<int>();
            StringBuilder streamed = new StringBuilder();
            List<int> chunks = new List<int>();
            int totalSize = 0, countIn = -1, countOut = -1;
            bool sent = false;
            statistics.SetReportGenerationCallbacks(progress.Add, (i, o) => { countIn = i; countOut = o; },
                (chunk, total, index) => { streamed.Append(chunk); chunks.Add(chunk.Length); totalSize = total; Assert.Equal(0, index); }, () => sent = true);

            statistics.GenerateReport();

            // The header is the shop and entrance, then midnight, then the first 11 characters of
            // now: the date and its colon.
            string expected = "7-1_" + midnight + "_" + now.Substring(0, 11);
            Assert.StartsWith(expected, streamed.ToString());
            // Yesterday's 9 is dropped. Each remaining record gets an in column and an out column,
            // with 0 for the side it did not come from, so 3 becomes "3 0" and 2 becomes "0 2".
            Assert.EndsWith("\r\n" + midnight + "\r\n" + now + " 3 0\r\n" + now + " 0 2\r\n", streamed.ToString());
            // The total passed with each chunk is the length of the whole report, not of the
            // chunk.
            Assert.Equal(streamed.Length, totalSize);
            Assert.True(chunks.Take(chunks.Count - 1).All(c => c == 16) && chunks.Last() <= 16);
            // Progress is reported twice, first at 50 and then at 100.
            Assert.Equal(new[] { 50, 100 }, progress);
            // The totals count only today's records: 3 in and 2 out, without yesterday's 9.
            Assert.Equal(new[] { 3, 2 }, new[] { countIn, countOut });
            Assert.True(sent);
        }

        [Fact]
        public void CalibrationLimitsAreReadAndWrittenInTheSettingsWhenNoKeyIsPresent()
        {
            // Creation fails until PreviousKeyState is set to False; after that the limits are
            // read from and written to the settings file.
            Assert.Throws<ApplicationException>(() => CalibrationParamsReadWriter.ReaderWriterCreator.CreateReaderWriter());
            XmlFunctions.SetXMLParameter("PreviousKeyState", "False");

            CalibrationParamsReadWriter.ReaderWriter limits = CalibrationParamsReadWriter.ReaderWriterCreator.CreateReaderWriter();
            limits.WriteFloatParam("MaxObjFlow", 0, 1234.25f);

            // 279.5 is the value already in the settings file made from the template.
            Assert.Equal(279.5f, limits.ReadFloatParam("MinObjFlow", 0));
            Assert.Equal(1234.25f, limits.ReadFloatParam("MaxObjFlow", 0));
            // The value is stored with the comma separator of the culture set in the constructor.
            Assert.Equal("1234,25", XmlFunctions.GetCameraXMLParameter("MaxObjFlow", 0));
        }

        [Fact]
        public void EntrancesAndCounterParametersAreLoadedWithPresetInterpolation()
        {
            XmlFunctions.SetXMLParameter("PreviousKeyState", "False");
            XmlFunctions.SetCameraXMLParameter("Description/Login", 0, "admin");
            XmlFunctions.SetCameraXMLParameter("Description/CameraID", 0, "42");
            XmlFunctions.SetCameraXMLParameter("UsePresets", 0, "True");
            XmlFunctions.SetCameraXMLParameter("CameraHeight", 0, "280");
            // LoadPCountParameters fills this unmanaged block at fixed offsets. AllocHGlobal does
            // not clear memory, so the block is zeroed first and unwritten fields read as 0.
            IntPtr model = Marshal.AllocHGlobal(1056);
            try
            {
                for (int i = 0; i < 1056; i++)
                    Marshal.WriteByte(model, i, 0);

                // Single requires exactly one entrance in the settings; index 0 is named "Entrance
                // 1".
                Utilities.Entrance entrance = Utilities.LoadEntrances().Single();
                Assert.True(Utilities.LoadPCountParameters(model.ToInt64(), 0));

                Assert.Equal(new[] { "admin", "42", "Entrance 1" }, new[] { entrance.login, entrance.cameraID, entrance.ShortName });
                Assert.True(entrance.isPresets);
                // Reads four bytes at the given offset and reinterprets them as a float.
                Func<int, float> field = offset => BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(model, offset)), 0);
                // Between the presets at 267 and 302: 6766,807 + 13 * (4403,719 - 6766,807) / 35 and 13619 + 13 * (9391 - 13619) / 35.
                Assert.Equal(5889.089, field(16), 2);
                Assert.Equal(279.5f, field(20));
                Assert.Equal(12048.6, field(24), 2);
                Assert.Equal(0.04f, field(0));
                Assert.Equal(0.59f, field(28));
            }
            finally
            {
                Marshal.FreeHGlobal(model);
            }
        }

        [Fact]
        public void VideoHousekeepingKeepsTheNewestFilesUnderTheLimit()
        {
            Directory.CreateDirectory("video");
            foreach (string name in new[] { "20090103_100000__entrance0.avi", "20090101_100000__entrance0.avi", "20090102_100000__entrance0.avi", "20090101_090000__entrance1.avi",
                "20090101_080000__entrance10.avi", "20090102_080000__entrance10.avi", "20090103_080000__entrance10.avi" })
                File.WriteAllBytes(Path.Combine("video", name), new byte[1024 * 1024]);

            // With a limit of 2, only the oldest entrance0 recording is deleted, and every
            // entrance1 and entrance10 file stays. It counts as oldest by the timestamp in its
            // name: it was written second, not first.
            Assert.True(Utilities.DeleteFilesExeedingLimit(Path.Combine(Folder, "video"), 2, 0));

            Assert.Equal(new[] { "20090101_080000__entrance10.avi", "20090101_090000__entrance1.avi", "20090102_080000__entrance10.avi",
                "20090102_100000__entrance0.avi", "20090103_080000__entrance10.avi", "20090103_100000__entrance0.avi" },
                Directory.GetFiles("video").Select(Path.GetFileName).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void MailDownloaderServiceIsStartedRestartedAndStopped()
        {
            // The lock file holds the process ID of the running downloader.
            string lockFile = Path.Combine(Path.GetTempPath(), "PeopleCounterMailDownloader.lock");
            try
            {
                Assert.True(ServiceManager.StartMailDownloaderService());
                string first = File.ReadAllText(lockFile).Trim();

                Assert.True(ServiceManager.RestartMailDownloaderService());
                string second = File.ReadAllText(lockFile).Trim();

                // A restart starts a new process, so the ID in the lock file changes, and /proc
                // shows that process as running.
                Assert.NotEqual(first, second);
                Assert.True(File.Exists("/proc/" + second + "/cmdline"));
                Assert.True(ServiceManager.StopMailDownloaderService());
                Assert.False(File.Exists(lockFile));
            }
            finally
            {
                // Stops the service even after a failed assertion, so no process outlives the
                // test.
                ServiceManager.StopMailDownloaderService();
            }
        }
    }
}
