namespace StatisticsGraphicsInfrastructure
{
	using PeopleCounterFunctions;
	using StatisticsGraphicsBusiness;
	using StatisticsGraphicsInfrastructure.Mappings;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// The statistics of the local report cache that CacheWorker builds from the Shared report
	/// folder. Each cached report is the record DBStatisticsLoader stores for it: one passage at
	/// the report's first date with the in and out totals of its .count file and no heights.
	/// Graphs and queries run DBAccess's own grouping, zero filling and ordering over these
	/// records, so both sources answer alike for the same reports.
	/// </summary>
	public class StatsAccess : IDataAccess, IDisposable
	{
		private ArrayList m_cacheFiles;
		private readonly DBAccess m_db = new DBAccess();

		/// <param name="cacheFiles">CacheWorker.GetDatCacheFilesArray(): FileStruct items, one per
		/// tag; null for an empty cache.</param>
		public StatsAccess(ArrayList cacheFiles)
		{
			m_cacheFiles = cacheFiles ?? new ArrayList();
		}

		/// <summary>
		/// The cached reports of the tag (of every tag when it is null) in time order. The cache
		/// keeps its tags in lower case (CacheWorker.GetTag), so the tag is looked up that way.
		/// </summary>
		private List<Passage> Records(string tag)
		{
			return m_cacheFiles.Cast<FileStruct>()
				.Where(fs => tag == null || fs.m_tag == tag.ToLower())
				.SelectMany(fs => fs.m_files.Cast<FileParameters>())
				.Select(f => new Passage { Time = f.m_startDate, Incoming = f.m_CountIn, Outgoing = f.m_CountOut })
				.OrderBy(p => p.Time).ToList();
		}

		public CountsSequence GetGraphData(string tag, bool isIn, DateTime startDate, DateTime finishDate, StepVariants stepv)
		{
			var output = new CountsSequence(tag, isIn, startDate, finishDate, stepv);
			// As in DBAccess.GetGraphData: the finish is exclusive, every hour of the period is a
			// zero slot, and hourly steps take the passages themselves.
			var passages = Records(tag).Where(p => p.Time >= startDate && p.Time < finishDate).ToList();
			var zeros = m_db.ConstructPassagesWithZerosForWholePeriod(startDate, finishDate);
			if (stepv != StepVariants.HOUR)
			{
				var period = PassageGroupings.GraphGrouping(stepv).Compile();
				output.m_counters = m_db.AddZerosToGroupsList(passages.GroupBy(period).Select(DBAccess.ToGroupingItem).ToList(),
					zeros.GroupBy(period).Select(DBAccess.ToGroupingItem)).Select(g => isIn ? g.Incoming : g.Outgoing).ToList();
			}
			else
				output.m_counters = m_db.AddZerosToPassageList(passages, zeros).Select(p => isIn ? p.Incoming : p.Outgoing).ToList();
			return output;
		}

		public QueryParametersOutput GetQueryData(string tag, QueryParametersInput q)
		{
			// The filters of DBAccess's queries: the period with both ends included, the chosen
			// hours, days, weekdays (7 or 0 for Sunday) and months, and the chosen years always.
			var passages = Records(tag).Where(p => p.Time >= q.StartTime && p.Time <= q.FinishTime
				&& (q.HoursAll || q.m_hoursList.Contains(p.Hour))
				&& (q.DaysAll || q.m_daysList.Contains(p.Day))
				&& (q.DaysOfWeekAll || q.m_dowsList.Cast<int>().Any(d => d % 7 == p.DayOfWeek))
				&& (q.MonthAll || q.m_monthsList.Contains(p.Month))
				&& q.m_yearsList.Contains(p.Year));
			IEnumerable<QueryGroupingItem> groups;
			switch (q.XType)
			{
				case axisXType.Hour:
				case axisXType.Year:
					groups = m_db.GroupPassages(passages.AsQueryable(), q.XType, q.YType, q.m_heightsList);
					break;
				case axisXType.Day:
				case axisXType.Dow:
				case axisXType.Month:
				case axisXType.Quarter:
					groups = GroupByPeriods(passages, q);
					break;
				default:
					throw new ArgumentException();
			}
			// Ordered by key first, because AddZeros hands back a full set of keys in the order it
			// gets them.
			groups = m_db.AddZerosToQueryResult(groups.OrderBy(g => g.Key).ToList(), q);
			return m_db.FillQueryParametersOutput(q.GraphVariant, groups.Select(g => g.Incoming).ToList(), groups.Select(g => g.Outgoing).ToList());
		}

		/// <summary>
		/// DBAccess's SQL for these axes: the totals of each day (month, quarter), then the chosen
		/// aggregate of the totals that share a key. With chosen heights that SQL counts only the
		/// passages that have a Heights row, and the cached records have none.
		/// </summary>
		private static IEnumerable<QueryGroupingItem> GroupByPeriods(IEnumerable<Passage> passages, QueryParametersInput q)
		{
			if (!q.HeightsAll)
				return new List<QueryGroupingItem>();
			var period = PassageGroupings.GraphGrouping(q.XType == axisXType.Month ? StepVariants.MONTH
				: q.XType == axisXType.Quarter ? StepVariants.QUARTER : StepVariants.DAY).Compile();
			var key = PassageGroupings.QueryGrouping(q.XType).Compile();
			// A period's key is the key of its first day.
			return passages.GroupBy(period).Select(DBAccess.ToGroupingItem).GroupBy(t => key(new Passage { Time = t.Key }))
				.Select(gr => new QueryGroupingItem
				{
					Key = gr.Key,
					Incoming = Aggregate(gr.Select(t => t.Incoming), q.YType),
					Outgoing = Aggregate(gr.Select(t => t.Outgoing), q.YType)
				}).ToList();
		}

		private static double Aggregate(IEnumerable<int> totals, axisYType y)
		{
			switch (y)
			{
				case axisYType.Sum:
					return totals.Sum();
				case axisYType.Avg:
					return totals.Average();
				case axisYType.Min:
					return totals.Min();
				case axisYType.Max:
					return totals.Max();
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// The span of all cached records; false, with both dates as they were, when there are none.
		/// </summary>
		public bool GetTimeRangeOfStatistics(ref DateTime start, ref DateTime finish)
		{
			List<Passage> records = Records(null);
			if (records.Count == 0)
				return false;
			start = records.First().Time;
			finish = records.Last().Time;
			return true;
		}

		/// <summary>
		/// The cached tags, after the same registration check as DBAccess.GetAllTags with the number
		/// of shops they name (a tag is "Shop-Channel").
		/// </summary>
		public List<string> GetAllTags()
		{
			List<string> tags = m_cacheFiles.Cast<FileStruct>().Select(fs => fs.m_tag).ToList();
			LicenseChecker.CheckRegistration(tags.Select(t => Regex.Replace(t, @"-\d+$", "")).Distinct().Count());
			return tags;
		}

		private void ReleaseCacheFiles()
		{
			// The records are read from the cache files list; dropping it releases them.
			m_cacheFiles = new ArrayList();
		}

		protected virtual void Dispose (bool disposing)
		{
			if(disposing)
			{
				this.ReleaseCacheFiles();
			}
		}
		public void Dispose()
		{
			// Call the virtual method.
			Dispose(true);
			
			// Take this object off of the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);				
		}
	}
}
