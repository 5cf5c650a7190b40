/*
 * Checks that the statistics read from cached report files match those read from the same reports
 * imported into the database. Each test writes encrypted hourly reports into a folder under the
 * test folder and builds the cache from it. It then queries graph data, filtered queries and the
 * time span through StatsAccess. Decode keys must be set before reports are imported or cached,
 * since both decrypt them with the stored passwords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeopleCounterFunctions;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure;
using Xunit;

namespace PeopleCounter.Tests
{
    public class StatsAccessTests : TestFolder
    {
        /// <summary>
        /// Encrypted hourly reports of two shops, three entrances and three days (one report starts
        /// at half past, one spans two hours): file name → "time-stamp in out" lines.
        /// </summary>
        static readonly Dictionary<string, string> Reports = new Dictionary<string, string>
        {
            { "ShopA-1__20090330_100000__20090330_110000.dat", "2009-03-30:10-20-00 5 3\r\n2009-03-30:10-40-00 2 1\r\n" },
            { "ShopA-1__20090330_110000__20090330_120000.dat", "2009-03-30:11-30-00 4 6\r\n" },
            { "ShopA-1__20090331_100000__20090331_110000.dat", "2009-03-31:10-10-00 3 2\r\n" },
            { "ShopA-1__20090406_100000__20090406_110000.dat", "2009-04-06:10-30-00 9 8\r\n" },
            { "ShopA-1__20090406_140000__20090406_160000.dat", "2009-04-06:14-30-00 2 2\r\n2009-04-06:15-30-00 6 1\r\n" },
            { "ShopA-2__20090330_093000__20090330_103000.dat", "2009-03-30:09-45-00 1 1\r\n2009-03-30:10-15-00 2 0\r\n" },
            { "ShopA-2__20090406_100000__20090406_110000.dat", "2009-04-06:10-05-00 6 4\r\n" },
            { "ShopB-1__20090331_120000__20090331_130000.dat", "2009-03-31:12-30-00 10 9\r\n" },
            { "ShopB-1__20090406_120000__20090406_130000.dat", "2009-04-06:12-10-00 4 4\r\n2009-04-06:12-50-00 1 2\r\n" },
        };

        /// <summary>
        /// Writes each named report, encrypted with "pw", into a subfolder of the current
        /// directory, which TestFolder points at the test folder.
        /// </summary>
        static void Write(string folder, IEnumerable<string> reports)
        {
            Directory.CreateDirectory(folder);
            foreach (string name in reports)
            {
                // Takes the 15 characters after "__" as the report start, e.g. "20090330_100000"
                // becomes "2009-03-30:10-00-00".
                string start = DateTime.ParseExact(name.Substring(name.IndexOf("__") + 2, 15), "yyyyMMdd_HHmmss", null).ToString("yyyy-MM-dd:HH-mm-ss");
                // The plaintext is a header line "tag_start", the start again on its own line,
                // then the report's lines from Reports.
                File.WriteAllText(Path.Combine(folder, name), Encrypt("pw", name.Substring(0, name.IndexOf("__")) + "_" + start + "\r\n" + start + "\r\n" + Reports[name]));
            }
        }

        /// <summary>
        /// The folder's reports cached as the program caches its Shared folder, every tag over the
        /// whole year.
        /// </summary>
        static ArrayList Cache(string folder)
        {
            CacheWorker cache = new CacheWorker(folder);
            // One item per distinct lower-cased tag prefix ("ShopA-1" → "shopa-1"), each asking
            // for the whole of 2009.
            List<CacheWorker.NewReportItem> recreate = Directory.GetFiles(folder, "*.dat").Select(n => Path.GetFileName(n).Substring(0, Path.GetFileName(n).IndexOf("__")).ToLower()).Distinct()
                .Select(tag => new CacheWorker.NewReportItem { _tag = tag, _start = new DateTime(2009, 1, 1), _finish = new DateTime(2010, 1, 1) }).ToList();
            Assert.True(cache.RecreateCache(ref recreate, new FakeWaitClient()));
            // The resulting cache file list is what StatsAccess is built from.
            return cache.GetDatCacheFilesArray();
        }

        static QueryParametersInput Query(axisXType x, axisYType y, DateTime start, DateTime finish)
        {
            // Every month, day, weekday, hour and height is allowed, so only the period and the
            // year 2009 filter anything.
            QueryParametersInput q = new QueryParametersInput { XType = x, YType = y, StartTime = start, FinishTime = finish,
                MonthAll = true, DaysAll = true, DaysOfWeekAll = true, HoursAll = true, HeightsAll = true };
            q.m_yearsList.Add(2009);
            return q;
        }

        static double[][] Results(QueryParametersOutput output)
        {
            // Cast<double> requires the result lists to hold boxed doubles; other element types
            // would throw InvalidCastException.
            return new[] { output.m_firstResults.Cast<double>().ToArray(), output.m_secondResults.Cast<double>().ToArray() };
        }

        [Fact]
        public void CachedReportsGiveTheGraphsQueriesAndSpanOfTheSameReportsImportedIntoTheDatabase()
        {
            SetDecodeKeys("pw");
            // The same reports go both into the cleared database (from "import") and into the
            // cache (from "shared"), so the two sources can be compared.
            ImportedReports.ClearDatabase();
            Write("import", Reports.Keys);
            ImportedReports.Import(Path.Combine(Folder, "import"));
            Write("shared", Reports.Keys);
            DBAccess db = new DBAccess();
            StatsAccess cache = new StatsAccess(Cache("shared"));

            // Inbound counts per day for ShopA-1 from 29 March: 30 March is 5+2+4=11, 31 March is
            // 3, and 6 April is 9+2+6=17.
            Assert.Equal(new[] { 0, 11, 3, 0, 0, 0, 0, 0, 17, 0 }, cache.GetGraphData("ShopA-1", true, new DateTime(2009, 3, 29), new DateTime(2009, 4, 8), StepVariants.DAY).m_counters);
            foreach (string tag in new[] { "ShopA-1", "ShopA-2", "ShopB-1" })
            {
                foreach (bool isIn in new[] { true, false })
                {
                    // Hourly and daily graphs, inbound and outbound, must agree for every tag.
                    Assert.Equal(db.GetGraphData(tag, isIn, new DateTime(2009, 3, 30), new DateTime(2009, 4, 7), StepVariants.HOUR).m_counters,
                        cache.GetGraphData(tag, isIn, new DateTime(2009, 3, 30), new DateTime(2009, 4, 7), StepVariants.HOUR).m_counters);
                    Assert.Equal(db.GetGraphData(tag, isIn, new DateTime(2009, 3, 29), new DateTime(2009, 4, 8), StepVariants.DAY).m_counters,
                        cache.GetGraphData(tag, isIn, new DateTime(2009, 3, 29), new DateTime(2009, 4, 8), StepVariants.DAY).m_counters);
                }
                List<QueryParametersInput> queries = new List<QueryParametersInput>();
                // Every X/Y axis combination over the whole year, plus a Mondays-only query and an
                // exits-only query restricted to hour 10.
                foreach (axisXType x in Enum.GetValues(typeof(axisXType)))
                    foreach (axisYType y in Enum.GetValues(typeof(axisYType)))
                        queries.Add(Query(x, y, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31)));
                QueryParametersInput monday = Query(axisXType.Hour, axisYType.Avg, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31));
                monday.DaysOfWeekAll = false;
                monday.m_dowsList.Add(1);
                QueryParametersInput tenOClock = Query(axisXType.Dow, axisYType.Sum, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31));
                tenOClock.HoursAll = false;
                tenOClock.m_hoursList.Add(10);
                tenOClock.m_graphv = GraphVariants.EXIT_GRAPH;
                queries.Add(monday);
                queries.Add(tenOClock);
                foreach (QueryParametersInput q in queries)
                    Assert.Equal(Results(db.GetQueryData(tag, q)), Results(cache.GetQueryData(tag, q)));
            }
            // Average by weekday: the two Mondays give (11+17)/2=14, the one Tuesday gives 3.
            Assert.Equal(new double[] { 14, 3, 0, 0, 0, 0, 0 }, Results(cache.GetQueryData("ShopA-1", Query(axisXType.Dow, axisYType.Avg, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31))))[0]);

            DateTime dbStart = DateTime.MinValue, dbFinish = DateTime.MinValue, start = DateTime.MinValue, finish = DateTime.MinValue;
            Assert.True(db.GetTimeRangeOfStatistics(ref dbStart, ref dbFinish));
            Assert.True(cache.GetTimeRangeOfStatistics(ref start, ref finish));
            // The span runs from the earliest report start (ShopA-2 at 9:30) to the latest report
            // start (14:00 on 6 April), not to that report's 16:00 finish.
            Assert.Equal(new[] { new DateTime(2009, 3, 30, 9, 30, 0), new DateTime(2009, 4, 6, 14, 0, 0) }, new[] { start, finish });
            Assert.Equal(new[] { dbStart, dbFinish }, new[] { start, finish });
            // The cache-backed access is pinned to throw DllNotFoundException from GetAllTags.
            Assert.Throws<DllNotFoundException>(() => cache.GetAllTags());
        }

        [Fact]
        public void EmptyCacheHasNoSpanAndGivesZeros()
        {
            // With a null cache list there are no reports at all.
            StatsAccess cache = new StatsAccess(null);
            DateTime start = new DateTime(2000, 1, 1), finish = start;

            // No span is found, and the ref arguments keep their incoming values.
            Assert.False(cache.GetTimeRangeOfStatistics(ref start, ref finish));
            Assert.Equal(new[] { new DateTime(2000, 1, 1), new DateTime(2000, 1, 1) }, new[] { start, finish });
            // Day steps from 29 March to 1 April give three zero counters.
            Assert.Equal(new[] { 0, 0, 0 }, cache.GetGraphData("ShopA-1", true, new DateTime(2009, 3, 29), new DateTime(2009, 4, 1), StepVariants.DAY).m_counters);
            Assert.Equal(new double[] { 0, 0, 0, 0 }, Results(cache.GetQueryData("ShopA-1", Query(axisXType.Quarter, axisYType.Max, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31))))[0]);
        }

        [Fact]
        public void OnlyReportsInsideThePeriodCountAGraphsFinishExcludedAQuerysIncluded()
        {
            SetDecodeKeys("pw");
            Write("shared", Reports.Keys.Where(n => n.StartsWith("ShopA-1")));
            StatsAccess cache = new StatsAccess(Cache("shared"));
            // Start of the last ShopA-1 report, which spans 14:00 to 16:00.
            DateTime lastReport = new DateTime(2009, 4, 6, 14, 0, 0);

            // The 14:00 report is counted at its start hour, so slots 15:00 and 16:00 stay empty.
            Assert.Equal(new[] { 0, 0 }, cache.GetGraphData("ShopA-1", true, lastReport.AddHours(1), lastReport.AddHours(3), StepVariants.HOUR).m_counters);
            // Slots 9:00 to 13:00 only: the 10:00 report gives 9, and the 14:00 report at the
            // finish is left out.
            Assert.Equal(new[] { 0, 9, 0, 0, 0 }, cache.GetGraphData("ShopA-1", true, lastReport.AddHours(-5), lastReport, StepVariants.HOUR).m_counters);
            // The period ends before the first report on 30 March, so every quarter is zero.
            Assert.Equal(new double[] { 0, 0, 0, 0 }, Results(cache.GetQueryData("ShopA-1", Query(axisXType.Quarter, axisYType.Sum, new DateTime(2008, 1, 1), new DateTime(2009, 3, 29))))[0]);
            // Second quarter gets 9 from 10:00 plus 2+6 from the 14:00 report at the finish; the
            // March reports fall before the period.
            Assert.Equal(new double[] { 0, 17, 0, 0 }, Results(cache.GetQueryData("ShopA-1", Query(axisXType.Quarter, axisYType.Sum, new DateTime(2009, 4, 1), lastReport)))[0]);
        }

        [Fact]
        public void HeightsFilterCountsNothingOfTheCachedReportsWhichCarryNoHeights()
        {
            SetDecodeKeys("pw");
            Write("shared", Reports.Keys.Where(n => n.StartsWith("ShopA-1")));
            StatsAccess cache = new StatsAccess(Cache("shared"));

            foreach (axisXType x in new[] { axisXType.Dow, axisXType.Hour })
            {
                QueryParametersInput q = Query(x, axisYType.Sum, new DateTime(2009, 1, 1), new DateTime(2009, 12, 31));
                q.HeightsAll = false;
                // Twenty-seven height slots with only slot 14 selected; the sum must still be
                // zero.
                for (int i = 0; i < 27; i++)
                    q.m_heightsList.Add(i == 14 ? 1 : 0);
                Assert.Equal(0, Results(cache.GetQueryData("ShopA-1", q))[0].Sum());
            }
        }
    }
}
