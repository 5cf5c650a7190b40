/*
 * xUnit tests of the statistics database layer against one shared set of imported reports (the
 * Data fixture). They check what the loader stored, the graph and query sums and aggregates over
 * shop ShopA channel 1, the date-function names of the SQL Server dialect, tag parsing, and how
 * passages and shops are updated. The fixture is shared and xUnit does not fix test order. So the
 * tests that add data use their own shops (ShopC, ShopD, ShopE) and dates inside the imported
 * range, keeping the ShopA figures and the time range the same in any order.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure;
using StatisticsGraphicsInfrastructure.Mappings;
using Xunit;

namespace PeopleCounter.Tests
{
    public class DataLayerTests : IClassFixture<DataLayerTests.Data>
    {
        /// <summary>
        /// Derives from ImportedReports only to give the fixture a type of its own for
        /// IClassFixture.
        /// </summary>
        public class Data : ImportedReports { }

        /// <summary>
        /// xUnit builds the class anew for each test, so every test gets a fresh DBAccess while
        /// sharing the one Data instance.
        /// </summary>
        readonly Data data;
        readonly DBAccess dba = new DBAccess();

        public DataLayerTests(Data data)
        {
            this.data = data;
        }

        [Fact]
        public void LoaderImportsShopsEntrancesPassagesHeightsAndTimesAndDeletesTheFolder()
        {
            // After the import, the report folder must be gone. Among shops named ShopA, beginning
            // with ShopB or named OldB, only ShopA and ShopB must exist.
            Assert.False(Directory.Exists(data.ReportFolder));
            Assert.Equal(new[] { "ShopA", "ShopB" }, new Repository<Shop>().GetEntities().Where(s => s.Name == "ShopA" || s.Name.StartsWith("ShopB") || s.Name == "OldB").Select(s => s.Name).OrderBy(n => n).ToList());

            // The ShopA channel 1 passages the later sums come from: 5 Jan (a Monday) 10:00 with
            // 12 in and 7 out, and 11:00 with 5 in and 4 out. Then 6 Jan (Tuesday) 10:00 with 8 in
            // and 6 out, and 10 Aug (Monday) 10:00 with 4 in and 1 out. All in is 29 and all out
            // is 18.
            Passage[] shopA1 = ImportedReports.Passages("ShopA", 1);
            Assert.Equal(new[] { new DateTime(2009, 1, 5, 10, 0, 0), new DateTime(2009, 1, 5, 11, 0, 0), new DateTime(2009, 1, 6, 10, 0, 0), new DateTime(2009, 8, 10, 10, 0, 0) }, shopA1.Select(p => p.Time));
            Assert.Equal(new[] { 12, 5, 8, 4 }, shopA1.Select(p => p.Incoming));
            Assert.Equal(new[] { 7, 4, 6, 1 }, shopA1.Select(p => p.Outgoing));
            // Heights of the first passage. The height-filter test below expects 5 in and 4 out at
            // 10:00, the two 151_155 values.
            Assert.Equal(new[] { 5, 7, 4, 3 }, new[] { shopA1[0].Heights.I151_155, shopA1[0].Heights.I156_160, shopA1[0].Heights.O151_155, shopA1[0].Heights.O156_160 });
            Assert.Equal(new[] { 3, 2 }, ImportedReports.Passages("ShopA", 2).Select(p => new[] { p.Incoming, p.Outgoing }).Single());
            Assert.Equal(new[] { 1, 10 }, ImportedReports.Passages("ShopB", 1).Select(p => p.Incoming));
            Assert.Equal(9, ImportedReports.Passages("ShopB", 1)[1].Outgoing);

            Shop shopA = new ShopService(new Repository<Shop>()).GetShopByName("ShopA");
            // The shop's last send time comes from the import, and the service's last load time
            // must be within five minutes of now.
            Assert.Equal(new DateTime(2009, 1, 6, 12, 0, 0), shopA.LastSendTime);
            Assert.True(DateTime.Now - new Repository<Service>().GetEntities().Single().LastLoadTime < TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// The finish is exclusive and every step in between gets a value. By hour on 5 Jan: 9h 0,
        /// 10h 12, 11h 5, 12h 0. By day: 4 Jan 0, 5 Jan 12 + 5 = 17, 6 Jan 8, 7 Jan 0. The week
        /// from 5 Jan: 17 + 8 = 25. Quarters: Q1 25, Q3 4 (August). Years: 2008 0, 2009 25 + 4 =
        /// 29.
        /// </summary>
        [Theory]
        [InlineData(StepVariants.HOUR, "2009-01-05 09:00", "2009-01-05 13:00", new[] { 0, 12, 5, 0 })]
        [InlineData(StepVariants.DAY, "2009-01-04", "2009-01-08", new[] { 0, 17, 8, 0 })]
        [InlineData(StepVariants.WEEK, "2009-01-05", "2009-01-19", new[] { 25, 0 })]
        [InlineData(StepVariants.MONTH, "2008-12-01", "2009-03-01", new[] { 0, 25, 0 })]
        [InlineData(StepVariants.QUARTER, "2009-01-01", "2010-01-01", new[] { 25, 0, 4, 0 })]
        [InlineData(StepVariants.YEAR, "2008-01-01", "2010-01-01", new[] { 0, 29 })]
        public void GraphSeriesSumsTheHoursOfEachPeriodWithZerosForEmptyOnes(StepVariants step, string start, string finish, int[] expected)
        {
            CountsSequence series = dba.GetGraphData("ShopA-1", true, DateTime.Parse(start), DateTime.Parse(finish), step);

            Assert.Equal(expected, series.m_counters);
        }

        [Fact]
        public void GraphSeriesOfExitsUsesTheOutgoingCounts()
        {
            // Exits by day: 5 Jan 7 + 4 = 11, 6 Jan 6.
            Assert.Equal(new[] { 0, 11, 6, 0 }, dba.GetGraphData("ShopA-1", false, new DateTime(2009, 1, 4), new DateTime(2009, 1, 8), StepVariants.DAY).m_counters);
        }

        /// <summary>
        /// A query over all of 2009 with every month, day, weekday, hour and height class allowed.
        /// Tests switch single filters off from here.
        /// </summary>
        static QueryParametersInput Query(axisXType x, axisYType y)
        {
            QueryParametersInput q = new QueryParametersInput { XType = x, YType = y, StartTime = new DateTime(2009, 1, 1), FinishTime = new DateTime(2009, 12, 31),
                MonthAll = true, DaysAll = true, DaysOfWeekAll = true, HoursAll = true, HeightsAll = true };
            q.m_yearsList.Add(2009);
            return q;
        }

        /// <summary>
        /// Picks the results at the given zero-based indexes as doubles.
        /// </summary>
        static double[] At(ArrayList results, params int[] keys)
        {
            return keys.Select(k => (double)results[k]).ToArray();
        }

        [Fact]
        public void QueriesSumEachAxisAndFillTheRestWithZeros()
        {
            // By hour, index 10 sums the three 10:00 passages, 12 + 8 + 4 = 24, and their outgoing
            // 7 + 6 + 1 = 14. Index 11 holds the 5 in and 4 out of 11:00.
            QueryParametersOutput hours = dba.GetQueryData("ShopA-1", Query(axisXType.Hour, axisYType.Sum));
            Assert.Equal(24, hours.m_firstResults.Count);
            Assert.Equal(new double[] { 0, 24, 5, 0 }, At(hours.m_firstResults, 9, 10, 11, 12));
            Assert.Equal(new double[] { 14, 4 }, At(hours.m_secondResults, 10, 11));
            Assert.Equal(29, hours.m_firstResults.Cast<double>().Sum());

            // By day of month the index is day minus 1: index 4 (the 5th) 17, index 5 (the 6th) 8,
            // index 9 (the 10th, in August) 4.
            QueryParametersOutput days = dba.GetQueryData("ShopA-1", Query(axisXType.Day, axisYType.Sum));
            Assert.Equal(31, days.m_firstResults.Count);
            Assert.Equal(new double[] { 17, 8, 4 }, At(days.m_firstResults, 4, 5, 9));
            Assert.Equal(29, days.m_firstResults.Cast<double>().Sum());

            // Index 0 is Monday: 17 on 5 Jan plus 4 on 10 Aug gives 21. Tuesday has 8.
            QueryParametersOutput dows = dba.GetQueryData("ShopA-1", Query(axisXType.Dow, axisYType.Sum));
            Assert.Equal(new double[] { 21, 8, 0, 0, 0, 0, 0 }, dows.m_firstResults.Cast<double>());

            QueryParametersOutput months = dba.GetQueryData("ShopA-1", Query(axisXType.Month, axisYType.Sum));
            Assert.Equal(new double[] { 25, 0, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0 }, months.m_firstResults.Cast<double>());
            Assert.Equal(new double[] { 25, 0, 4, 0 }, dba.GetQueryData("ShopA-1", Query(axisXType.Quarter, axisYType.Sum)).m_firstResults.Cast<double>());
            Assert.Equal(new double[] { 29 }, dba.GetQueryData("ShopA-1", Query(axisXType.Year, axisYType.Sum)).m_firstResults.Cast<double>());
            // The year's outgoing total: 7 + 4 + 6 + 1 = 18.
            Assert.Equal(new double[] { 18 }, dba.GetQueryData("ShopA-1", Query(axisXType.Year, axisYType.Sum)).m_secondResults.Cast<double>());
        }

        /// <summary>
        /// The aggregates work on daily or hourly totals, not on single passages. The Monday totals
        /// are 17 and 4, giving an average of 10.5, a maximum of 17 and a minimum of 4. The 10:00
        /// totals are 12, 8 and 4, giving an average of 8, a maximum of 12 and a minimum of 4. The
        /// only Tuesday gives 8 in all three cases.
        /// </summary>
        [Theory]
        [InlineData(axisYType.Avg, 10.5, 8)]
        [InlineData(axisYType.Max, 17, 12)]
        [InlineData(axisYType.Min, 4, 4)]
        public void QueriesAggregateTheTotalsOfEachDayOrHour(axisYType y, double monday, double tenOClock)
        {
            Assert.Equal(new[] { monday, 8 }, At(dba.GetQueryData("ShopA-1", Query(axisXType.Dow, y)).m_firstResults, 0, 1));
            Assert.Equal(tenOClock, dba.GetQueryData("ShopA-1", Query(axisXType.Hour, y)).m_firstResults[10]);
        }

        [Fact]
        public void QueriesKeepOnlyTheChosenYearsMonthsDaysWeekdaysAndHours()
        {
            // Month 8 alone leaves only the 10 Aug passage, 4.
            QueryParametersInput q = Query(axisXType.Month, axisYType.Sum);
            q.MonthAll = false;
            q.m_monthsList.Add(8);
            Assert.Equal(new double[] { 4 }, dba.GetQueryData("ShopA-1", q).m_firstResults.Cast<double>());

            // Weekday 1 is Monday: the 5th and 10th keep 17 and 4, while the 6th, a Tuesday, drops
            // to 0.
            q = Query(axisXType.Day, axisYType.Sum);
            q.DaysOfWeekAll = false;
            q.m_dowsList.Add(1);
            Assert.Equal(new double[] { 17, 0, 4 }, At(dba.GetQueryData("ShopA-1", q).m_firstResults, 4, 5, 9));

            // Weekday 2 is Tuesday: only 6 Jan remains, 8 at 10:00 and nothing at 11:00.
            q = Query(axisXType.Hour, axisYType.Sum);
            q.DaysOfWeekAll = false;
            q.m_dowsList.Add(2);
            Assert.Equal(new double[] { 8, 0 }, At(dba.GetQueryData("ShopA-1", q).m_firstResults, 10, 11));

            // With days restricted to 5 and 6, only those two entries come back. At hour 10 they
            // hold 12 and 8.
            q = Query(axisXType.Day, axisYType.Sum);
            q.HoursAll = false;
            q.m_hoursList.Add(10);
            q.DaysAll = false;
            q.m_daysList.Add(5);
            q.m_daysList.Add(6);
            Assert.Equal(new double[] { 12, 8 }, dba.GetQueryData("ShopA-1", q).m_firstResults.Cast<double>());

            // A year with no data gives one zero, not an empty result.
            q = Query(axisXType.Year, axisYType.Sum);
            q.m_yearsList[0] = 2008;
            Assert.Equal(new double[] { 0 }, dba.GetQueryData("ShopA-1", q).m_firstResults.Cast<double>());
        }

        [Fact]
        public void QueriesCountOnlyTheChosenHeightClasses()
        {
            foreach (axisXType x in new[] { axisXType.Day, axisXType.Dow, axisXType.Year, axisXType.Hour })
            {
                QueryParametersInput q = Query(x, axisYType.Sum);
                q.HeightsAll = false;
                // The list holds 27 flags, one per height class, and only index 14 is chosen. On
                // every axis the test expects only that class's counts, not the passage totals.
                for (int i = 0; i < 27; i++)
                    q.m_heightsList.Add(i == 14 ? 1 : 0);
                QueryParametersOutput result = dba.GetQueryData("ShopA-1", q);
                // Day results are indexed from the 1st of the month and hour results by hour; Dow
                // and Year put the Monday or the year at 0.
                int key = (x == axisXType.Day) ? 4 : (x == axisXType.Hour) ? 10 : 0;
                Assert.Equal(x == axisXType.Hour ? new double[] { 5, 4 } : new double[] { 10, 8 }, new[] { (double)result.m_firstResults[key], (double)result.m_secondResults[key] });
            }
        }

        [Fact]
        public void HeightFilteredQueriesCountEachPeriodEvenWhenTwoHaveTheSameCounts()
        {
            // Two Mondays with the same 3 in and 2 out in the chosen height class. Their sum, 6
            // and 4, shows the two periods are both counted and not merged as one.
            foreach (DateTime monday in new[] { new DateTime(2009, 3, 2, 10, 0, 0), new DateTime(2009, 3, 9, 10, 0, 0) })
            {
                Passage passage = new Passage { Time = monday, Entrance = dba.ParseTag("ShopD-1"), Incoming = 3, Outgoing = 2 };
                passage.Heights.I151_155 = 3;
                passage.Heights.O151_155 = 2;
                passage.Heights.Passage = passage;
                dba.AddOrReplacePassage(passage);
            }

            QueryParametersInput q = Query(axisXType.Dow, axisYType.Sum);
            q.HeightsAll = false;
            for (int i = 0; i < 27; i++)
                q.m_heightsList.Add(i == 14 ? 1 : 0);
            QueryParametersOutput result = dba.GetQueryData("ShopD-1", q);
            Assert.Equal(new double[] { 6, 4 }, new[] { (double)result.m_firstResults[0], (double)result.m_secondResults[0] });
        }

        [Fact]
        public void SqlServerDialectNamesEachPeriodKeyAndItsFirstDayByTheirUnit()
        {
            // These renderings use 0, SQL Server's base date, as the start of every period count.
            // NpgsqlTSqlDriver turns that 0 into 1900-01-01 when running on PostgreSQL. A missing
            // name would show as null in the compared list.
            var functions = new ExtendedMsSqlDialect().Functions;
            string[] names = { "DateDiffDat", "DateDiffWeek", "DateDiffMonth", "DateDiffQuarter", "DateAddDay", "DateAddWeek", "DateAddMonth", "DateAddQuarter" };

            Assert.Equal(new[] { "datediff(day, 0, t)", "datediff(week, 0, t)", "datediff(month, 0, t)", "datediff(quarter, 0, t)",
                "dateadd(day, t, 0)", "dateadd(week, t, 0)", "dateadd(month, t, 0)", "dateadd(quarter, t, 0)" },
                names.Select(name => functions.ContainsKey(name) ? functions[name].Render(new ArrayList { "t" }, null).ToString() : null));
        }

        [Fact]
        public void TimeRangeCoversAllStoredPassages()
        {
            DateTime start = DateTime.MinValue, finish = DateTime.MinValue;

            // The earliest stored passage is 4 Jan 09:00 and the latest 10 Aug 10:00. The March
            // passages the other tests add fall inside this range, so the result does not depend
            // on test order.
            Assert.True(dba.GetTimeRangeOfStatistics(ref start, ref finish));
            Assert.Equal(new DateTime(2009, 1, 4, 9, 0, 0), start);
            Assert.Equal(new DateTime(2009, 8, 10, 10, 0, 0), finish);
        }

        [Fact]
        public void TagsNameAShopAndChannelAndTheTagListStaysBehindTheLicenceCheck()
        {
            // A tag is split at its last hyphen into shop name and channel, so "New-Shop-7" is
            // shop New-Shop. An entrance not yet stored has ID 0. A tag with no channel throws
            // ArgumentException. GetAllTags is only expected to throw some exception.
            Assert.Equal(1, dba.ParseTag("ShopA-1").Channel);
            Assert.Equal("ShopA", dba.ParseTag("ShopA-1").Shop.Name);
            Assert.Equal(0, dba.ParseTag("New-Shop-7").ID);
            Assert.Equal("New-Shop", dba.ParseTag("New-Shop-7").Shop.Name);
            Assert.Throws<ArgumentException>(() => dba.ParseTag("ShopA"));
            Assert.ThrowsAny<Exception>(() => dba.GetAllTags());
        }

        [Fact]
        public void PassageOfTheSameTimeAndEntranceIsReplacedNotDuplicated()
        {
            // Two passages with the same time and entrance: the second, with count 6, must replace
            // the first, heights included, leaving one row.
            DateTime time = new DateTime(2009, 3, 1, 10, 0, 0);
            foreach (int count in new[] { 5, 6 })
            {
                Passage passage = new Passage { Time = time, Entrance = dba.ParseTag("ShopC-1"), Incoming = count, Outgoing = count };
                passage.Heights.I80_85 = count;
                passage.Heights.Passage = passage;
                dba.AddOrReplacePassage(passage);
            }

            Passage stored = ImportedReports.Passages("ShopC", 1).Single();
            Assert.Equal(new[] { 6, 6, 6 }, new[] { stored.Incoming, stored.Outgoing, stored.Heights.I80_85 });
        }

        [Fact]
        public void ShopsAreRenamedAndKeepTheirSendAndCheckTimes()
        {
            // SetLastSendTime returns 1 for a shop it found, and ChangeShopName returns 0 on
            // success. Once renamed, both calls return -1 for the old name, and the new name keeps
            // the check and send times.
            dba.SetShopStatus(new Shop { Name = "ShopE", LastCheckTime = new DateTime(2009, 5, 5) });
            Assert.Equal(1, dba.SetLastSendTime("ShopE", new DateTime(2009, 5, 6)));
            Assert.Equal(0, dba.ChangeShopName("ShopE", "ShopF"));

            Shop shop = new ShopService(new Repository<Shop>()).GetShopByName("ShopF");
            Assert.Equal(new[] { new DateTime(2009, 5, 5), new DateTime(2009, 5, 6) }, new[] { shop.LastCheckTime, shop.LastSendTime });
            Assert.Equal(-1, dba.ChangeShopName("ShopE", "ShopG"));
            Assert.Equal(-1, dba.SetLastSendTime("ShopE", DateTime.Now));
        }
    }
}
