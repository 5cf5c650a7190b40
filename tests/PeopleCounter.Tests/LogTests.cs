/*
 * Checks the administrator and developer logs of PeopleCounterFunctions. Administrator records are
 * stored encrypted and read back through DecryptAdmLog. The start message tells whether the last
 * run ended with a stop record. Old records can be cleaned out and the header restamped, and
 * developer lines are written in plain text.
 */
using System;
using System.IO;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    public class LogTests : TestFolder
    {
        /// <summary>
        /// The key used to write a log that Log can decrypt; the cleaning test passes only if both
        /// sides use the same key.
        /// </summary>
        const string AdmLogKey = "YOUR_BLOWFISH_KEY";

        [Fact]
        public void AdministratorLogIsEncryptedAndTellsAProperStopFromAnIncorrectOne()
        {
            Assert.True(Log.UpdateAdmLog(LoggingRecord.START_TIME));
            Assert.True(Log.UpdateAdmLog(LoggingRecord.EMAIL_TIME, 1));
            Assert.True(Log.UpdateAdmLog(LoggingRecord.STOP_TIME));

            // The raw file lacks the stop record's text, so the log is stored encrypted.
            Assert.DoesNotContain(ResourcesDepository.GetString("ServiceStopped"), File.ReadAllText("administrator.log"));
            string[] lines = Log.DecryptAdmLog().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Five lines: the header, its separator, and the start, email and stop records.
            Assert.Equal(5, lines.Length);
            Assert.EndsWith(" : " + ResourcesDepository.GetString("CurrentTime"), lines[0]);
            Assert.EndsWith(" Camera1 " + ResourcesDepository.GetString("EmailSent"), lines[3]);
            Assert.DoesNotContain(ResourcesDepository.GetString("Incorrectly"), Log.GetStartMessage());

            // A second start with no stop after it makes the start message report an incorrect
            // stop.
            Log.UpdateAdmLog(LoggingRecord.START_TIME);
            Assert.Contains(ResourcesDepository.GetString("Incorrectly"), Log.GetStartMessage());
            // A second argument of -1 makes the update return false.
            Assert.False(Log.UpdateAdmLog(LoggingRecord.START_TIME, -1));
        }

        [Fact]
        public void CleaningDropsOldRecordsAndMarkingStampsTheHeader()
        {
            string header = "2000-01-01:00-00-00 : " + ResourcesDepository.GetString("CurrentTime") + "\r\n=====\r\n";
            string old = DateStringConverter.GetCurrentFormattedTime(DateTime.Now.AddDays(-10)) + " old\r\n";
            string recent = DateStringConverter.GetCurrentFormattedTime(DateTime.Now.AddDays(-1)) + " recent\r\n";
            File.WriteAllText("administrator.log", Encrypt(AdmLogKey, header + old + recent));

            // Keeping 7 days drops the record 10 days old and keeps yesterday's record along with
            // the header.
            Assert.True(Log.CleanAdmLog(7));
            Assert.Equal(header + recent, Log.DecryptAdmLog());

            Assert.True(Log.MarkAdmLog());
            string marked = Log.DecryptAdmLog();
            // Only the date is compared, so a clock ticking over a second cannot fail the test;
            // everything after the 19-character stamp must stay unchanged.
            Assert.Equal(DateStringConverter.GetCurrentFormattedTime(DateTime.Now).Substring(0, 10), marked.Substring(0, 10));
            Assert.EndsWith(header.Substring(19) + recent, marked);
        }

        [Fact]
        public void DeveloperLogGetsTimeStampedPlainLines()
        {
            Log.UpdateDevLog("first");
            Log.UpdateDevLog("second");

            string[] lines = File.ReadAllLines("developer.log");
            // Each call appends one line, with the time stamp and the message separated by a
            // space.
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2}:\d{2}-\d{2}-\d{2} second$", lines[1]);
        }
    }
}
