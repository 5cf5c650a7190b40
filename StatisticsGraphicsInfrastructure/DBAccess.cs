/*
 * Reads passage counts for one entrance from the repository and shapes them into series for graphs
 * and queries. GetGraphData filters passages to a half-open time range, groups them by the chosen
 * step or keeps them hourly, and merges in zero rows built one per hour over the period so slots
 * without data still appear. GetQueryData picks a query routine by the X-axis type, pads its
 * result with zeros and splits it into incoming and outgoing lists. FilterHours narrows passages
 * by entrance, an inclusive time range, optional hour, day, weekday and month lists, and a year
 * list that is always applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure.Mappings;

namespace StatisticsGraphicsInfrastructure
{
    public partial class DBAccess : IDataAccess
    {
        /// <summary>
        /// Date-part names in SQL Server spelling.
        /// </summary>
        private const string datepart = "datepart";
        private const string hour = "hour";
        private const string dw = "dw";
        private const string day = "day";
        private const string month = "month";
        private const string quarter = "quarter";
        private const string year = "year";
        /// <summary>
        /// SQL Server idioms that cut the Time column down to the start of its day, month or
        /// quarter by counting whole units since the zero date and adding them back.
        /// </summary>
        private const string date = "dateadd(day, datediff(day, 0, Time), 0)";
        private const string ym = "dateadd(month, datediff(month, 0, Time), 0)";
        private const string yq = "dateadd(quarter, datediff(quarter, 0, Time), 0)";
        public CountsSequence GetGraphData(string tag, bool isIn, DateTime startDate, DateTime finishDate,
            StepVariants stepv)
        {
            var output = new CountsSequence(tag, isIn, startDate, finishDate, stepv);
            output.m_counters = new List<int>();
            var entrance = ParseTag(tag);
            var passages = new Repository<Passage>().GetEntities()
                .Where(p => p.Entrance == entrance)
                .Where(p => p.Time >= startDate && p.Time < finishDate);
            var passagesWithZerosForWholePeriod = ConstructPassagesWithZerosForWholePeriod(startDate, finishDate);
            if (stepv != StepVariants.HOUR)
            {
                // The grouping expression is applied to the repository query here and to the
                // in-memory placeholders below, so real and zero groups get keys built the same
                // way.
                var group = passages.GroupBy(PassageGroupings.GraphGrouping(stepv));
                var groups = group.Select(gr => new GroupingItem
                {
                    Key = gr.Key,
                    Incoming = gr.Sum(p => p.Incoming),
                    Outgoing = gr.Sum(p => p.Outgoing)
                }).ToList();
                var groupsWithZeros = passagesWithZerosForWholePeriod
                    .GroupBy(PassageGroupings.GraphGrouping(stepv).Compile()).Select(gr => new GroupingItem
                    {
                        Key = gr.Key,
                        Incoming = gr.Sum(p => p.Incoming),
                        Outgoing = gr.Sum(p => p.Outgoing)
                    });
                // Union yields elements from the first sequence first, so a real group wins over a
                // zero group the comparer deems equal; the result is ordered by key.
                var groupsList = AddZerosToGroupsList(groups, groupsWithZeros).ToList();
                foreach (var item in groupsList)
                    output.m_counters.Add(isIn ? item.Incoming : item.Outgoing);
            }
            else
            {
                // Hourly steps need no grouping: each stored passage is merged directly with the
                // hourly placeholders.
                var passagesList = AddZerosToPassageList(passages.ToList(), passagesWithZerosForWholePeriod);
                foreach (var item in passagesList)
                    output.m_counters.Add(isIn ? item.Incoming : item.Outgoing);
            }
            return output;
        }

        internal IEnumerable<Passage> AddZerosToPassageList(IList<Passage> hours,
            IEnumerable<Passage> hoursWithZeros)
        {
            var union = hours.Union(hoursWithZeros, new PassageComparer());
            return union.OrderBy(p => p.Time);
        }

        internal IEnumerable<GroupingItem> AddZerosToGroupsList(IList<GroupingItem> groups,
            IEnumerable<GroupingItem> groupsWithZeros)
        {
            var union = groups.Union(groupsWithZeros, new GroupingItemComparer());
            return union.OrderBy(p => p.Key);
        }

        internal IList<Passage> ConstructPassagesWithZerosForWholePeriod(DateTime start, DateTime finish)
        {
            var output = new List<Passage>();
            // Steps one hour at a time while the slot is before finish, e.g. 00:00 to 03:00 gives
            // 00, 01 and 02; finish at or before start gives an empty list.
            for (var slot = start; (finish - slot).Ticks > 0; slot = slot.AddHours(1))
                output.Add(new Passage {Time = slot, Incoming = 0, Outgoing = 0});
            return output;
        }

        public QueryParametersOutput GetQueryData(string tag, QueryParametersInput input)
        {
            var entrance = ParseTag(tag);
            IEnumerable<QueryGroupingItem> queryResult;
            switch (input.XType)
            {
                case axisXType.Hour:
                case axisXType.Year:
                    queryResult = PerformQueryByHourOrYear(entrance, input);
                    break;
                case axisXType.Day:
                case axisXType.Dow:
                case axisXType.Month:
                case axisXType.Quarter:
                    queryResult = PerformQueryByDayDowMonthOrQuarter(entrance, input);
                    break;
                default:
                    // Any other axis type is rejected before querying.
                    throw new ArgumentException();
            }
            // The padded result is read twice below, once per direction.
            queryResult = AddZerosToQueryResult(queryResult, input);
            var incoming = queryResult.Select(g => g.Incoming).ToList();
            var outgoing = queryResult.Select(g => g.Outgoing).ToList();
            return FillQueryParametersOutput(input.GraphVariant, incoming, outgoing);
        }

        private IQueryable<Passage> FilterHours(Entrance entrance, QueryParametersInput q)
        {
            // Unlike GetGraphData, the finish time is included here.
            var query = new Repository<Passage>().GetEntities()
                .Where(p => p.Entrance == entrance)
                .Where(p => p.Time >= q.StartTime && p.Time <= q.FinishTime);
            if (!q.HoursAll)
            {
                // Copied to arrays so Contains can be turned by the query provider into a
                // set-membership test.
                var chosenHours = q.m_hoursList.ToArray();
                query = query.Where(p => chosenHours.Contains(p.Hour));
            }
            if (!q.DaysAll)
            {
                var chosenDays = q.m_daysList.ToArray();
                query = query.Where(p => chosenDays.Contains(p.Day));
            }
            if (!q.DaysOfWeekAll)
            {
                var chosenDows = ToDotNetFormatArrayOfDaysOfWeek(q.m_dowsList);
                query = query.Where(p => chosenDows.Contains(p.DayOfWeek));
            }
            if (!q.MonthAll)
            {
                var chosenMonth = q.m_monthsList.ToArray();
                query = query.Where(p => chosenMonth.Contains(p.Month));
            }
            // The year filter has no "all" switch, so an empty year list matches no passages.
            var years = q.m_yearsList.ToArray();
            query = query.Where(p => years.Contains(p.Year));
            return query;
        }
    }
}
