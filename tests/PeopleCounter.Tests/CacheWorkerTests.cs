/*
 * xUnit tests of the report cache, each run from a TestFolder subclass. Each test sets the list of
 * decode passwords, writes a report encrypted with one of them under reports, and drives
 * CacheWorker or StatisticsThread against it. Together they check that a stale cache names the
 * reports to rebuild, that a rebuild stores each report decrypted with its in and out totals, that
 * a report no password opens leaves no cache, that a rewritten report is queued again, and that a
 * report's .count file goes into the cache built for database filling.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PeopleCounterFunctions;
using Xunit;

namespace PeopleCounter.Tests
{
    public class CacheWorkerTests : TestFolder
    {
        /// <summary>
        /// A header line with tag and period, the start stamp, then one line per interval with its
        /// in and out counts. The totals the tests expect come from here: in 5 + 2 = 7, out 3 + 1 =
        /// 4.
        /// </summary>
        const string Report = "1-1_2009-01-01:10-00-00_2009-01-01:11-00-00\r\n2009-01-01:10-00-00\r\n2009-01-01:10-30-00 5 3\r\n2009-01-01:10-59-59 2 1\r\n";

        /// <summary>
        /// Encrypts the shared Report text with the given password and returns the path, so a test
        /// can later change the file's time.
        /// </summary>
        string WriteReport(string name, string password)
        {
            Directory.CreateDirectory("reports");
            string path = Path.Combine("reports", name);
            File.WriteAllText(path, Encrypt(password, Report));
            return path;
        }

        [Fact]
        public void RecreatedCacheHoldsDecryptedReportsWithTheirTotalsAndIsThenUpToDate()
        {
            // The report is encrypted with the second key, so opening it takes more than the first
            // password in the list.
            SetDecodeKeys("old", "current");
            WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "current");
            CacheWorker cache = new CacheWorker("reports");
            List<CacheWorker.NewReportItem> recreate = new List<CacheWorker.NewReportItem>();
            Assert.True(cache.AreDatFilesExist());
            // Before anything is built the cache is stale. The test then queues the report itself,
            // with the tag lower-cased from the "Shop-1" file name.
            Assert.False(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));

            recreate.Add(new CacheWorker.NewReportItem { _tag = "shop-1", _start = new System.DateTime(2009, 1, 1), _finish = new System.DateTime(2009, 1, 2) });
            Assert.True(cache.RecreateCache(ref recreate, new FakeWaitClient()));

            // The cache entry for shop-1 must point at a file holding the decrypted report text,
            // with the 7 and 4 totals traced at Report.
            ArrayList cached = cache.GetDatCacheFilesArray();
            FileParameters file = (FileParameters)((FileStruct)cached[0]).m_files[0];
            Assert.Equal("shop-1", ((FileStruct)cached[0]).m_tag);
            Assert.Equal(Report, File.ReadAllText(file.m_name));
            Assert.Equal(7, file.m_CountIn);
            Assert.Equal(4, file.m_CountOut);
            // The list is emptied first, so the following true result means nothing was queued
            // again.
            recreate.Clear();
            Assert.True(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));

            // A report with a new tag makes the cache stale again, and only that report is queued.
            WriteReport("Shop-2__20090102_100000__20090102_110000.dat", "current");
            Assert.False(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));
            Assert.Equal("shop-2", Assert.Single(recreate)._tag);

            // With a key list that opens no report, the cache still counts as stale, yet nothing
            // is queued for rebuilding.
            SetDecodeKeys("other");
            Assert.False(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));
            Assert.Empty(recreate);
        }

        [Fact]
        public void CacheOfReportsNoPasswordOpensIsNotBuilt()
        {
            SetDecodeKeys("current");
            WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "other");
            CacheWorker cache = new CacheWorker("reports");
            List<CacheWorker.NewReportItem> recreate = new List<CacheWorker.NewReportItem>();

            // The rebuild runs inside ClosingMessageBoxes with DialogResult.Ignore as the answer,
            // so any message box it raises cannot hold up the test.
            FormDriver.ClosingMessageBoxes(() => Assert.False(cache.RecreateCache(ref recreate, new FakeWaitClient())), System.Windows.Forms.DialogResult.Ignore);
            Assert.False(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));
            // After a failed rebuild the test expects no array at all (null), not an empty one.
            Assert.Null(cache.GetDatCacheFilesArray());
        }

        [Fact]
        public void ReportRewrittenAfterTheCacheWasBuiltIsCachedAgain()
        {
            SetDecodeKeys("current");
            string report = WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "current");
            CacheWorker cache = new CacheWorker("reports");
            List<CacheWorker.NewReportItem> recreate = new List<CacheWorker.NewReportItem>();
            Assert.True(cache.RecreateCache(ref recreate, new FakeWaitClient()));

            WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "current");
            // Rewriting with the same text can leave the write time equal to when the cache was
            // built. Moving the time a minute later makes the change detectable.
            File.SetLastWriteTime(report, File.GetLastWriteTime(report).AddMinutes(1));

            Assert.False(cache.IsCacheUpToDate(ref recreate, new FakeWaitClient()));
            Assert.Equal("shop-1", Assert.Single(recreate)._tag);
        }

        [Fact]
        public void CacheForDatabaseFillingTakesTheReportsOwnCountFile()
        {
            SetDecodeKeys("current");
            string report = WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "current");
            // The count file sits beside the report under the report's full name plus ".count".
            // The test expects it copied byte for byte into CacheFolder.
            File.WriteAllText(report + ".count", "10\r\n20\r\n");
            CacheWorker cache = new CacheWorker("reports");

            cache.CreateNewCacheForDBFilling();

            Assert.Equal("10\r\n20\r\n", File.ReadAllText(Path.Combine(cache.CacheFolder, "Shop-1__20090101_100000__20090101_110000.dat.count")));
            // With both the cache folder and the only report gone, a second build must throw
            // ApplicationException.
            Directory.Delete(cache.CacheFolder, true);
            File.Delete(report);
            Assert.Throws<System.ApplicationException>(() => cache.CreateNewCacheForDBFilling());
        }

        [Fact]
        public void ReportFileIsOpenedWithTheFirstPasswordThatFitsAndReadAsDates()
        {
            SetDecodeKeys("old", "current");
            string report = WriteReport("Shop-1__20090101_100000__20090101_110000.dat", "current");

            // The false argument is passed as shown. The test expects the decrypted text, opened
            // with "current" after "old" fails.
            Assert.Equal(Report, StatisticsThread.GetFileContent(report, false));
            ArrayList start = new ArrayList(), finish = new ArrayList();
            // start gets only the start stamp line, 10:00:00. finish is expected to hold two
            // entries, as many as there are count lines.
            Assert.True(StatisticsThread.GetDatesArraysFromFile(new FileParameters { m_name = report }, start, finish));
            Assert.Equal(new object[] { new System.DateTime(2009, 1, 1, 10, 0, 0) }, start.ToArray());
            Assert.Equal(2, finish.Count);

            // A dates file without the report's header line starts with its start stamp.
            File.WriteAllText(report, Encrypt("current", "2009-01-01:10-00-00\r\n2009-01-01:10-30-00 5 3\r\n"));
            // Only start is cleared, so finish keeps its entries and the second call's finish is
            // not checked.
            start.Clear();
            Assert.True(StatisticsThread.GetDatesArraysFromFile(new FileParameters { m_name = report }, start, finish));
            Assert.Equal(new object[] { new System.DateTime(2009, 1, 1, 10, 0, 0) }, start.ToArray());
        }
    }
}
