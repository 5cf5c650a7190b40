/*
 * Stores passage counts and builds the query text behind the statistics charts. Writes go through
 * a Repository and a service lookup: a passage, Heights row or shop is found by its key and is
 * either added or has its values copied onto the stored entity before Update. Chart queries are
 * assembled in StringBuilders in a fixed order. FilterPassages appends the WHERE clause,
 * GroupPassages wraps it in a derived table of per-period totals, and an outer SELECT is then
 * prefixed; each later step inserts at position 0 around what the earlier steps wrote. Each query
 * runs once for incoming and once for outgoing counts, and ConvertFrom or ConvertFormGrowth merges
 * both results into QueryGroupingItem keys that AddZerosToQueryResult pads for keys that returned
 * no row.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using StatisticsGraphicsInfrastructure.Mappings;
using StatisticsGraphicsBusiness;


namespace StatisticsGraphicsInfrastructure
{
	public partial class DBAccess : IDataAccess
	{
		/// <summary>
		/// A passage is identified by its time and entrance, so a second report for the same slot
		/// overwrites the stored one instead of adding a row. Values are copied onto the loaded
		/// entity so that it keeps its identity and its link to the existing Heights row (a stored
		/// passage without one gets a new Heights row). A new
		/// passage is added together with whatever Heights object it carries.
		/// </summary>
		[CLSCompliant(false)]
		public void AddOrReplacePassage(Passage pass)
		{
            Repository<Passage> repo = new Repository<Passage>();
            // The stored row is found by the pair (pass.Time, pass.Entrance) through
            // PassageService, and the same repository instance is used for the later Add or
            // Update.
            Passage passage = new PassageService(repo).GetPassageFor(pass.Time, pass.Entrance);
            if (passage == null)
            {
                repo.Add(pass);
                return;
            }
            else
            {
                passage.Incoming = pass.Incoming;
                passage.Outgoing = pass.Outgoing;
                if (passage.Heights == null)
                    passage.Heights = new Heights { Passage = passage };
                // From here on pass.Heights is read unconditionally, so when a stored passage
                // matches, the incoming pass must carry a Heights object. All 27 incoming bins
                // (I80_85 to I211_215) are copied, then all 27 outgoing bins.
                passage.Heights.I80_85 = pass.Heights.I80_85;
                passage.Heights.I86_90 = pass.Heights.I86_90;
                passage.Heights.I91_95 = pass.Heights.I91_95;
                passage.Heights.I96_100 = pass.Heights.I96_100;
                passage.Heights.I101_105 = pass.Heights.I101_105;
                passage.Heights.I106_110 = pass.Heights.I106_110;
                passage.Heights.I111_115 = pass.Heights.I111_115;
                passage.Heights.I116_120 = pass.Heights.I116_120;
                passage.Heights.I121_125 = pass.Heights.I121_125;
                passage.Heights.I126_130 = pass.Heights.I126_130;
                passage.Heights.I131_135 = pass.Heights.I131_135;
                passage.Heights.I136_140 = pass.Heights.I136_140;
                passage.Heights.I141_145 = pass.Heights.I141_145;
                passage.Heights.I146_150 = pass.Heights.I146_150;
                passage.Heights.I151_155 = pass.Heights.I151_155;
                passage.Heights.I156_160 = pass.Heights.I156_160;
                passage.Heights.I161_165 = pass.Heights.I161_165;
                passage.Heights.I166_170 = pass.Heights.I166_170;
                passage.Heights.I171_175 = pass.Heights.I171_175;
                passage.Heights.I176_180 = pass.Heights.I176_180;
                passage.Heights.I181_185 = pass.Heights.I181_185;
                passage.Heights.I186_190 = pass.Heights.I186_190;
                passage.Heights.I191_195 = pass.Heights.I191_195;
                passage.Heights.I196_200 = pass.Heights.I196_200;
                passage.Heights.I201_205 = pass.Heights.I201_205;
                passage.Heights.I206_210 = pass.Heights.I206_210;
                passage.Heights.I211_215 = pass.Heights.I211_215;
                passage.Heights.O80_85 = pass.Heights.O80_85;
                passage.Heights.O86_90 = pass.Heights.O86_90;
                passage.Heights.O91_95 = pass.Heights.O91_95;
                passage.Heights.O96_100 = pass.Heights.O96_100;
                passage.Heights.O101_105 = pass.Heights.O101_105;
                passage.Heights.O106_110 = pass.Heights.O106_110;
                passage.Heights.O111_115 = pass.Heights.O111_115;
                passage.Heights.O116_120 = pass.Heights.O116_120;
                passage.Heights.O121_125 = pass.Heights.O121_125;
                passage.Heights.O126_130 = pass.Heights.O126_130;
                passage.Heights.O131_135 = pass.Heights.O131_135;
                passage.Heights.O136_140 = pass.Heights.O136_140;
                passage.Heights.O141_145 = pass.Heights.O141_145;
                passage.Heights.O146_150 = pass.Heights.O146_150;
                passage.Heights.O151_155 = pass.Heights.O151_155;
                passage.Heights.O156_160 = pass.Heights.O156_160;
                passage.Heights.O161_165 = pass.Heights.O161_165;
                passage.Heights.O166_170 = pass.Heights.O166_170;
                passage.Heights.O171_175 = pass.Heights.O171_175;
                passage.Heights.O176_180 = pass.Heights.O176_180;
                passage.Heights.O181_185 = pass.Heights.O181_185;
                passage.Heights.O186_190 = pass.Heights.O186_190;
                passage.Heights.O191_195 = pass.Heights.O191_195;
                passage.Heights.O196_200 = pass.Heights.O196_200;
                passage.Heights.O201_205 = pass.Heights.O201_205;
                passage.Heights.O206_210 = pass.Heights.O206_210;
                passage.Heights.O211_215 = pass.Heights.O211_215;
                // Update is called on the loaded entity, not on pass, so the stored identity and
                // Heights link are the ones that get persisted.
                repo.Update(passage);
            }
			
		}

		/// <summary>
		/// Upserts a Heights row keyed by its Passage. When HeightsService finds none for
		/// heights.Passage, the object is added as given; otherwise the 27 incoming and 27 outgoing
		/// bins are copied onto the stored row and it is updated. The result is 0 on both paths.
		/// </summary>
		[CLSCompliant(false)]
		public int AddOrReplaseHeights(Heights heights)
		{
            Repository<Heights> repo = new Repository<Heights>();
            Heights h = new HeightsService(repo).GetHeightsFor(heights.Passage);
            if (h == null)
            {
                repo.Add(heights);
            }
            else
            {
                h.I80_85 = heights.I80_85;
                h.I86_90 = heights.I86_90;
                h.I91_95 = heights.I91_95;
                h.I96_100 = heights.I96_100;
                h.I101_105 = heights.I101_105;
                h.I106_110 = heights.I106_110;
                h.I111_115 = heights.I111_115;
                h.I116_120 = heights.I116_120;
                h.I121_125 = heights.I121_125;
                h.I126_130 = heights.I126_130;
                h.I131_135 = heights.I131_135;
                h.I136_140 = heights.I136_140;
                h.I141_145 = heights.I141_145;
                h.I146_150 = heights.I146_150;
                h.I151_155 = heights.I151_155;
                h.I156_160 = heights.I156_160;
                h.I161_165 = heights.I161_165;
                h.I166_170 = heights.I166_170;
                h.I171_175 = heights.I171_175;
                h.I176_180 = heights.I176_180;
                h.I181_185 = heights.I181_185;
                h.I186_190 = heights.I186_190;
                h.I191_195 = heights.I191_195;
                h.I196_200 = heights.I196_200;
                h.I201_205 = heights.I201_205;
                h.I206_210 = heights.I206_210;
                h.I211_215 = heights.I211_215;
                h.O80_85 = heights.O80_85;
                h.O86_90 = heights.O86_90;
                h.O91_95 = heights.O91_95;
                h.O96_100 = heights.O96_100;
                h.O101_105 = heights.O101_105;
                h.O106_110 = heights.O106_110;
                h.O111_115 = heights.O111_115;
                h.O116_120 = heights.O116_120;
                h.O121_125 = heights.O121_125;
                h.O126_130 = heights.O126_130;
                h.O131_135 = heights.O131_135;
                h.O136_140 = heights.O136_140;
                h.O141_145 = heights.O141_145;
                h.O146_150 = heights.O146_150;
                h.O151_155 = heights.O151_155;
                h.O156_160 = heights.O156_160;
                h.O161_165 = heights.O161_165;
                h.O166_170 = heights.O166_170;
                h.O171_175 = heights.O171_175;
                h.O176_180 = heights.O176_180;
                h.O181_185 = heights.O181_185;
                h.O186_190 = heights.O186_190;
                h.O191_195 = heights.O191_195;
                h.O196_200 = heights.O196_200;
                h.O201_205 = heights.O201_205;
                h.O206_210 = heights.O206_210;
                h.O211_215 = heights.O211_215;
                repo.Update(h);
            }
            
            return 0;
		}

		/// <summary>
		/// Turns a tag of the form name-channel, as produced by GetAllTags, into an Entrance. It
		/// first resolves the shop by name through ShopService.NewOrRetrive, then the entrance by
		/// shop and channel through EntranceService.NewOrRetireve, passing "Untitled" as the third
		/// argument.
		/// </summary>
		public Entrance ParseTag(string tag)
		{
			string shopName;
			int channel;

			// (.+) is greedy, so the split falls at the last hyphen that is followed only by
			// digits: "North-Gate-12" gives shop name "North-Gate" and channel 12. A tag without
			// such a suffix, like "Lobby", throws ArgumentException.
			Regex regex = new Regex(@"^(.+)-(\d+)$");
			Match match = regex.Match(tag);
			if (match.Success)
			{
				shopName = match.Groups[1].Value;
				// The result of TryParse is ignored, so a digit run too large for int makes it
				// fail and leaves channel at 0.
				int.TryParse(match.Groups[2].Value, out channel);
			}
			else
				 throw new ArgumentException("Couldn't parse tag");
			var thisShop = new ShopService(new Repository<Shop>()).NewOrRetrive(shopName);
			return new EntranceService(new Repository<Entrance>()).NewOrRetireve(thisShop, channel, "Untitled");
		}

		public bool GetTimeRangeOfStatistics(ref DateTime start, ref DateTime finish)
		{
			var passages = new Repository<Passage>().GetEntities();
			// Both bounds cover every entrance, not one shop. With no passage stored, both stay as
			// they were and the method returns false.
			if (!passages.Any())
				return false;
			start = passages.Min(p => p.Time);
			finish = passages.Max(p => p.Time);
			return true;
		}

		/// <summary>
		/// Builds one tag per stored entrance as shop name, hyphen and channel, the form ParseTag
		/// reads back. Shops without entrances add nothing, and null entries in Entrances are
		/// skipped.
		/// </summary>
		public List<string> GetAllTags() 
		{
			Repository<Shop> repoShops = new Repository<Shop>();
			var lstShops = repoShops.GetEntities().ToList();
			List<string> lstTags = new List<string>();

			foreach (var item in lstShops)
			{
				IList<Entrance> lstEntrances = item.Entrances;
				foreach (Entrance ent in lstEntrances)
				{
					if (ent!=null)
					lstTags.Add(item.Name + "-" + ent.Channel);
					
				}
				
			}
            
            // Runs after the tags are built and receives the count of all shops, including those
            // that added no tag; if it throws, no list is returned.
            LicenseChecker.CheckRegistration(lstShops.Count); 
			return lstTags;

		}

		/// <summary>
		/// Copies the two series into a new QueryParametersOutput, and every variant except
		/// EXIT_GRAPH keeps the incoming series first.
		/// </summary>
		internal QueryParametersOutput FillQueryParametersOutput(GraphVariants gv, List<double> incomings, List<double> outgoings)
		{
			QueryParametersOutput qpo = new QueryParametersOutput();
			// For the exit-only variant the two series are swapped, so the first series holds outgoing
			// counts.
			if (gv != GraphVariants.EXIT_GRAPH)
			{
				qpo.m_firstResults.AddRange(incomings);
				qpo.m_secondResults.AddRange(outgoings);
			}
			else
			{
				qpo.m_firstResults.AddRange(outgoings);
				qpo.m_secondResults.AddRange(incomings);
			}
                
			 return qpo;
		}

		/// <summary>
		/// Maps day-of-week numbers with modulo 7, so 1 to 6 stay as they are and 7 becomes 0,
		/// returning a new int array of the same length. Each element must be a boxed int or the
		/// cast throws.
		/// </summary>
		private int[] ToDotNetFormatArrayOfDaysOfWeek(ArrayList list)
		{
			int[] d = new int[list.Count];
			for (int i = 0; i < d.Length; i++)
			{
                d[i] = (int)list[i] % 7;
			}
			return d;
		}

        private ArrayList ToDotNetFormatArrayListOfDaysOfWeek(ArrayList list)
        {
           ArrayList arrDOW = new ArrayList();
            foreach(object dow in list)
            {
                arrDOW.Add((int)dow % 7);
            }
            return arrDOW;
        }

		/// <summary>
		/// Hour and year charts go through FilterHours and the GroupPassages overload that takes an
		/// IQueryable, which receives both axis types and the height mask, rather than through the
		/// SQL text built below.
		/// </summary>
		private IEnumerable<QueryGroupingItem> PerformQueryByHourOrYear(Entrance entrance, QueryParametersInput q)
		{           
            IQueryable<Passage> filteredPassages = FilterHours(entrance, q);
          
			return GroupPassages(filteredPassages, q.XType, q.YType, q.m_heightsList);
		}

		/// <summary>
		/// Prepends a SELECT over the 13 incoming bins from I151_155 to I211_215, each wrapped in
		/// the function chosen by q.YType. It inserts at position 0, so it must run after the FROM
		/// and WHERE text is already in sqlString.
		/// </summary>
		private void SelectAgregationFuncForGrowthIn(StringBuilder sqlString, QueryParametersInput q)
		{
			string aggregationFunc = "";
			switch (q.YType)
			{
				case axisYType.Sum:
					aggregationFunc = "SUM";
					break;
				case axisYType.Max:
					aggregationFunc = "Max";
					break;
				case axisYType.Min:
					aggregationFunc = "Min";
					break;
				case axisYType.Avg:
					aggregationFunc = "Avg";
					break;
			}

			string selectPhrase = "Select " + aggregationFunc + "(I151_155)," + aggregationFunc + "(I156_160)," + aggregationFunc +
			                      "(I161_165)," + aggregationFunc + "(I166_170)," + aggregationFunc + "(I171_175)," + aggregationFunc + "(I176_180)," +
			                      aggregationFunc + "(I181_185), " + aggregationFunc + "(I186_190), " + aggregationFunc + "(I191_195), " + aggregationFunc +
			                      "(I196_200), " + aggregationFunc + "(I201_205), " + aggregationFunc + "(I206_210)," + aggregationFunc + "(I211_215)";

			sqlString.Insert(0, selectPhrase);

		}

		/// <summary>
		/// Mirror of SelectAgregationFuncForGrowthIn over the 13 outgoing bins O151_155 to
		/// O211_215. The two column lists must keep the same length and order because
		/// ConvertFormGrowth pairs them by index.
		/// </summary>
		private void SelectAgregationFuncForGrowthOut(StringBuilder sqlString, QueryParametersInput q)
		{
			string aggregationFunc = "";
			switch (q.YType)
			{
				case axisYType.Sum:
					aggregationFunc = "SUM";
					break;
				case axisYType.Max:
					aggregationFunc = "Max";
					break;
				case axisYType.Min:
					aggregationFunc = "Min";
					break;
				case axisYType.Avg:
					aggregationFunc = "Avg";
					break;
			}

			string selectPhrase = "Select " + aggregationFunc + "(O151_155)," + aggregationFunc + "(O156_160)," + aggregationFunc +
			                      "(O161_165)," + aggregationFunc + "(O166_170)," + aggregationFunc + "(O171_175)," + aggregationFunc + "(O176_180)," +
			                      aggregationFunc + "(O181_185), " + aggregationFunc + "(O186_190), " + aggregationFunc + "(O191_195), " + aggregationFunc +
			                      "(O196_200), " + aggregationFunc + "(O201_205), " + aggregationFunc + "(O206_210)," + aggregationFunc + "(O211_215)";

			sqlString.Insert(0, selectPhrase);
		}

		/// <summary>
		/// Builds an HQL query (CreateQuery, not CreateSQLQuery) that aggregates height bins of the
		/// Heights rows whose ID is among the filtered Passage IDs. In the first branch of
		/// FilterPassages the text ends as "Select SUM(I151_155),... from Heights where ID IN (
		/// Select ID From Passage  where EntranceID = :entranceID and Time between :start and
		/// :finish ... )".
		/// </summary>
		private IEnumerable<QueryGroupingItem> PerformQueryByGrowth(Entrance entrance, QueryParametersInput q)
		{
		    var sb = new StringBuilder();
			FilterPassages(sb, q);

			sb.Insert(0, "from Heights where ID IN ( Select ID From Passage ");
			// The copy is taken before either SELECT is prepended, so both queries share one FROM
			// and WHERE text and differ only in the columns they select.
			var sbOuts = new StringBuilder(sb.ToString());
			SelectAgregationFuncForGrowthIn(sb, q);
			SelectAgregationFuncForGrowthOut(sbOuts, q);
			// Closes the IN subquery opened by the prefix inserted above; it can be appended after
			// the SELECT insert, because that insert only touches the start of the text.
			sb.Append(")");
			sbOuts.Append(")");

			var repoHeights = new Repository<Heights>();

			// Only the entrance and time range are bound as named parameters; the hour, day,
			// weekday, month and year lists were already written into the text by FilterPassages.
			IList heightsIn = repoHeights.GetSession()
				.CreateQuery(sb.ToString())
				.SetInt32("entranceID", entrance.ID)
				.SetDateTime("start", q.StartTime)
				.SetDateTime("finish", q.FinishTime)
				.List();

			IList heightsOuts = new Repository<Heights>().GetSession()
				.CreateQuery(sbOuts.ToString())
				.SetInt32("entranceID", entrance.ID)
				.SetDateTime("start", q.StartTime)
				.SetDateTime("finish", q.FinishTime)
				.List();

			return ConvertFormGrowth(heightsIn, heightsOuts);
		}

		/// <summary>
		/// Builds native SQL in three layers. FilterPassages appends the WHERE, GroupPassages wraps
		/// it as a derived table DTable that totals each calendar day, month or quarter, and
		/// SelectAgregationFuncForInsOrOuts adds the outer select that applies q.YType to those
		/// totals per key gr. For a Month chart with Avg, a January 2020 total of 100 and a January
		/// 2021 total of 300 both get gr 1, so the outer query returns 200 for key 1.
		/// </summary>
		private IEnumerable<QueryGroupingItem> PerformQueryByDayDowMonthOrQuarter(Entrance entrance, QueryParametersInput q)
		{
		    var sb = new StringBuilder();
			FilterPassages(sb, q);
			GroupPassages(sb, q);
			// Both copies are taken after filtering and grouping but before the outer select, so
			// the incoming and outgoing queries differ only in whether ins or outs is aggregated.
			var sbInsAgg = new StringBuilder(sb.ToString());
			StringBuilder sbOutsAgg = new StringBuilder(sb.ToString());
			SelectAgregationFuncForInsOrOuts(true, sbInsAgg, q);
			SelectAgregationFuncForInsOrOuts(false, sbOutsAgg, q);

			// CreateSQLQuery runs the text as plain SQL, so the table and column names are
			// database names; the :entranceID, :start and :finish placeholders come from
			// FilterPassages.
			IList ins = new Repository<Passage>().GetSession()
				.CreateSQLQuery(sbInsAgg.ToString())
				.SetInt32("entranceID", entrance.ID)
				.SetDateTime("start", q.StartTime)
				.SetDateTime("finish", q.FinishTime)
				.List();

			IList outs = new Repository<Passage>().GetSession()
				.CreateSQLQuery(sbOutsAgg.ToString())
				.SetInt32("entranceID", entrance.ID)
				.SetDateTime("start", q.StartTime)
				.SetDateTime("finish", q.FinishTime)
				.List();

			return ConvertFrom(ins, outs);
		}

		
		private IEnumerable<QueryGroupingItem> ConvertFormGrowth(IList ins, IList outs)
		{
			List<QueryGroupingItem> lQuery = new List<QueryGroupingItem>();
			if (ins.Count != outs.Count) //for several heights
				throw new ArgumentException("Data in DB is in consistent");

			object[] headIns = ins[0] as object[];
			object[] headOuts = outs[0] as object[];
			for (int i = 0; i < headIns.Length; i++)
			{
				QueryGroupingItem item = new QueryGroupingItem
				                         	{
				                         		Key = i,
												Incoming = Convert.ToDouble(headIns[i]),
				                         		Outgoing = Convert.ToDouble(headOuts[i])
				                         	};
				lQuery.Add(item);
			}
			return lQuery;
		}

		private IEnumerable<QueryGroupingItem> ConvertFrom(IList ins, IList outs)
		{
            List<QueryGroupingItem> lQuery = new List<QueryGroupingItem>();
            if (ins.Count != outs.Count )
                throw new ArgumentException("Data in DB is in consistent");
            
		    for (int i = 0; i < ins.Count; i++)
		    {
		        object[] insRow = ins[i] as object[];
                object[] outsRow = outs[i] as object[];
		        QueryGroupingItem item = new QueryGroupingItem
		        {
		            Key = (int)insRow[0],
		            Incoming = Convert.ToDouble(insRow[1]),
		            Outgoing = Convert.ToDouble(outsRow[1])
		        };
                lQuery.Add(item);
		    }
			return lQuery;
		}

		/// <summary>
		/// Returns the SQL expression that GroupPassages sums as ins for a height mask of 0/1
		/// flags, one per bin in the order 80_85, 86_90, 91_95 and on. A mask with no 0, including
		/// an empty one, means all heights and uses the Incoming total. Otherwise each flagged bin
		/// adds a term: for the mask [0, 1, 1, 0] the loop skips 80_85, moving begin from 80 to 86,
		/// then writes "Sum( I86_90) + Sum( I91_95)".
		/// </summary>
		private string GetSumStringForIncoming(ArrayList mask)
		{
			string sqlString = "";

			if (!mask.Contains(0))
			{
				return "Sum(Incoming)";
			}

			bool termAdded = false;
			int begin = 80;
			foreach (object item in mask)
			{
				if ((int)item == 1)
				{
					if (termAdded)
						sqlString += " + ";

					if (begin == 80)
						sqlString += "Sum( I" + begin + "_" + (begin + 5) + ")";
					else
						sqlString += "Sum( I" + begin + "_" + (begin + 4) + ")";
					termAdded = true;
				}
				// The first bin spans six values (80 to 85) and every later bin five, so begin
				// steps 80, 86, 91, 96 and on, which keeps the generated names aligned with the
				// Heights columns.
				if (begin == 80)
					begin += 6;
				else
					begin += 5;
			}

			return sqlString;
		}

		/// <summary>
		/// Same construction as GetSumStringForIncoming over the O columns, falling back to
		/// Sum(Outgoing) when the mask has no 0. Both must walk the mask the same way so that the
		/// ins and outs columns cover the same bins.
		/// </summary>
		private string GetSumStringForOutgoing(ArrayList mask)
		{
			string sqlString = "";

			if (!mask.Contains(0))
			{
				return "Sum(Outgoing)";
			}

			bool termAdded = false;
			int begin = 80;
			foreach (object item in mask)
			{
				if ((int)item == 1)
				{
					if (termAdded)
						sqlString += " + ";

					if (begin == 80)
						sqlString += "Sum( O" + begin + "_" + (begin + 5) + ")";
					else
						sqlString += "Sum( O" + begin + "_" + (begin + 4) + ")";
					termAdded = true;
				}
				if (begin == 80)
					begin += 6;
				else
					begin += 5;
			}

			return sqlString;
		}

		
		/// <summary>
		/// Appends the WHERE text for the growth queries and for the day, weekday, month and
		/// quarter queries. The hour, day, weekday and month conditions are written only when the
		/// matching All flag is false. With m_heightsAll set, the conditions apply directly to the
		/// queried table; otherwise they sit inside a subquery on Heights.ID that the parenthesis
		/// after the year list closes.
		/// </summary>
		private void FilterPassages(StringBuilder sqlString, QueryParametersInput q)
		{
			if (q.m_heightsAll)
			{
				sqlString.Append(" where EntranceID = :entranceID");
				sqlString.Append(" and Time between :start and :finish");
				if (!q.HoursAll)
					sqlString.Append(" and datepart(hour, Time) in " + q.m_hoursList.ToSqlInArgumentString());

				if (!q.DaysAll)
					sqlString.Append(" and datepart(day, Time) in " + q.m_daysList.ToSqlInArgumentString());

				// Chosen days are mapped by modulo 7 before the comparison, so a chosen 7 is
				// matched as 0 against datepart(dw, Time) - 1.
				if (!q.DaysOfWeekAll)
                    sqlString.Append(" and datepart(dw, Time) - 1 in " + ToDotNetFormatArrayListOfDaysOfWeek(q.m_dowsList).ToSqlInArgumentString());

				if (!q.MonthAll)
					sqlString.Append(" and datepart(month, Time) in " + q.m_monthsList.ToSqlInArgumentString());

				// Year is always filtered, so an empty m_yearsList matches no passage.
				sqlString.Append(" and datepart(year, Time) in " + q.m_yearsList.ToSqlInArgumentString());
			}
			else
			{
				// The subquery has no FROM of its own, so Passage.ID refers to the Passage row of
				// the enclosing query. A Heights row therefore passes only when its ID equals the
				// ID of a passage that meets the conditions.
				sqlString.Append(" where Heights.ID in (Select distinct Passage.ID where EntranceID = :entranceID");
				sqlString.Append(" and Time between :start and :finish");
				if (!q.HoursAll)
					sqlString.Append(" and datepart(hour, Time) in " + q.m_hoursList.ToSqlInArgumentString());

				if (!q.DaysAll)
					sqlString.Append(" and datepart(day, Time) in " + q.m_daysList.ToSqlInArgumentString());

				if (!q.DaysOfWeekAll)
					sqlString.Append(" and datepart(dw, Time) - 1 in " + ToDotNetFormatArrayListOfDaysOfWeek(q.m_dowsList).ToSqlInArgumentString());

				if (!q.MonthAll)
					sqlString.Append(" and datepart(month, Time) in " + q.m_monthsList.ToSqlInArgumentString());

				sqlString.Append(" and datepart(year, Time) in " + q.m_yearsList.ToSqlInArgumentString() + ")");
			}
		}

		/// <summary>
		/// Wraps the filtered text into a derived table named DTable, with one row per calendar
		/// day, month or quarter holding its key gr and its ins and outs totals.
		/// SelectAgregationFuncForInsOrOuts must follow to supply the outer select. Any axis other
		/// than Day, Dow, Month and Quarter throws ArgumentException.
		/// </summary>
		private void GroupPassages(StringBuilder sqlString, QueryParametersInput q)
		{
			// The Passage class name is used as the SQL table name in the all-heights branch.
			string table = new Passage().GetType().Name;
			if (q.HeightsAll)
			{
				switch (q.XType)
				{
					case axisXType.Day:
						// dateadd(day, datediff(day, 0, Time), 0) truncates Time to midnight, so
						// rows are first totalled per calendar date. gr is then the day of month,
						// so 5 March and 5 April both get gr 5 for the outer aggregate.
						sqlString.Append(" group by dateadd(day, datediff(day, 0, Time), 0) ) as DTable");
						sqlString.Insert(0, "( select datepart(day, dateadd(day, datediff(day, 0, Time), 0)) as " +
						                     "gr, Sum(Incoming) as ins, Sum(Outgoing) as outs from " + table);
						break;
                    case axisXType.Dow:
						sqlString.Append(" group by dateadd(day, datediff(day, 0, Time), 0) ) as DTable");
						// For the weekday axis gr is datepart(dw) - 1 of that date, the same
						// numbering FilterPassages compares against.
						sqlString.Insert(0, "( select datepart(dw, dateadd(day, datediff(day, 0, Time), 0)) - 1 as " +
						                     "gr, Sum(Incoming) as ins, Sum(Outgoing) as outs from " + table);
						break;
					case axisXType.Month:
						sqlString.Append(" group by dateadd(month, datediff(month, 0, Time), 0) ) as DTable");
						sqlString.Insert(0, "( select datepart(month, dateadd(month, datediff(month, 0, Time), 0)) as " +
						                     "gr, Sum(Incoming) as ins, Sum(Outgoing) as outs from " + table);
						break;
					case axisXType.Quarter:
						sqlString.Append(" group by dateadd(quarter, datediff(quarter, 0, Time), 0) ) as DTable");
						sqlString.Insert(0, "( select datepart(quarter, dateadd(quarter, datediff(quarter, 0, Time), 0)) as " +
						                     "gr, Sum(Incoming) as ins, Sum(Outgoing) as outs from " + table);
						break;
					default:
						throw new ArgumentException();
				}
			}
			else
			{
				switch (q.XType)
				{
					case axisXType.Day:
						sqlString.Append(" group by dateadd(day, datediff(day, 0, Time), 0) ) as DTable");
                        // With a subset of heights, ins and outs are the mask-driven sums from
                        // GetSumStringForIncoming and GetSumStringForOutgoing over the Passage,
                        // Heights source, which the FilterPassages subquery narrows to pairs with
                        // equal IDs.
                        sqlString.Insert(0, "( select datepart(day, dateadd(day, datediff(day, 0, Time), 0)) as " +
                                             "gr," + GetSumStringForIncoming(q.m_heightsList) +
                                             " as ins," + GetSumStringForOutgoing(q.m_heightsList) +
                                             " as outs from " +
                                             "Passage, Heights ");
						break;
					case axisXType.Dow:
						sqlString.Append(" group by dateadd(day, datediff(day, 0, Time), 0) ) as DTable");
						sqlString.Insert(0, "( select datepart(dw, dateadd(day, datediff(day, 0, Time), 0)) - 1 as " +
                                             "gr," + GetSumStringForIncoming(q.m_heightsList) +
                                             " as ins," + GetSumStringForOutgoing(q.m_heightsList) +
                                             " as outs from " +
                                             " Passage, Heights");
						break;
					case axisXType.Month:
						sqlString.Append(" group by dateadd(month, datediff(month, 0, Time), 0) ) as DTable");
                        sqlString.Insert(0, "( select datepart(month, dateadd(month, datediff(month, 0, Time), 0)) as " +
                                             "gr," + GetSumStringForIncoming(q.m_heightsList) +
                                             " as ins," + GetSumStringForOutgoing(q.m_heightsList) +
                                             " as outs from " +
                                             " Passage, Heights ");
						break;
					case axisXType.Quarter:
                        sqlString.Append(" group by dateadd(quarter, datediff(quarter, 0, Time), 0) ) as DTable");
                        sqlString.Insert(0, "( select datepart(quarter, dateadd(quarter, datediff(quarter, 0, Time), 0)) as " +
                                             "gr," + GetSumStringForIncoming(q.m_heightsList) +
                                             " as ins," + GetSumStringForOutgoing(q.m_heightsList) +
                                             " as outs from " +
                                             " Passage, Heights ");
						break;
					default:
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Adds the outer query over DTable, grouping by gr and applying the q.YType function to
		/// ins for the incoming query or to outs for the outgoing one, giving text like "select gr,
		/// Max(outs) from ( ... ) as DTable group by gr". Any other YType throws ArgumentException.
		/// </summary>
		private void SelectAgregationFuncForInsOrOuts(bool isIns, StringBuilder sqlString, QueryParametersInput q)
		{
			string aggregationFunc;
            switch (q.YType)
			{
				case axisYType.Sum:
					aggregationFunc = "Sum";
					break;
				case axisYType.Max:
					aggregationFunc = "Max";
					break;
				case axisYType.Min:
					aggregationFunc = "Min";
					break;
				case axisYType.Avg:
					aggregationFunc = "Avg";
					break;
				default:
					throw new ArgumentException();
			}

			sqlString.Append(" group by gr");
			if (isIns)
				sqlString.Insert(0, "select gr, " + aggregationFunc + "(ins) from ");
			else
				sqlString.Insert(0, "select gr, " + aggregationFunc + "(outs) from ");
		}

		/// <summary>
		/// Pads a grouped result so that every expected key appears, with the key set chosen by
		/// axis. Year uses the chosen years, Month the chosen months or 1 to 12, Quarter always 1
		/// to 4, Day the chosen days or 1 to 31, and Hour the chosen hours or 0 to 23. Any other
		/// XType throws ArgumentException.
		/// </summary>
		internal IEnumerable<QueryGroupingItem> AddZerosToQueryResult(IEnumerable<QueryGroupingItem> groups,
		                                                                        QueryParametersInput q)
		{
            switch (q.XType)
            {
				case axisXType.Year:
                    return AddZeros(groups, q.m_yearsList);
				case axisXType.Month:
					if (!q.MonthAll)
						return AddZeros(groups, q.m_monthsList);
					else
						return AddZeros(groups, 1, 12);
				case axisXType.Quarter:
					return AddZeros(groups, 1, 4);
				case axisXType.Day:
					if (!q.DaysAll)
						return AddZeros(groups, q.m_daysList);
					else
						return AddZeros(groups, 1, 31);
				case axisXType.Hour:
					if (!q.HoursAll)
						return AddZeros(groups, q.m_hoursList);
					else
						return AddZeros(groups, 0, 24);
                // Weekdays are padded in 0-based numbering, 0 to 6 when all are chosen or the
                // chosen days mod 7 otherwise, then renumbered so 0 becomes 7 and sorted. The list
                // is copied first because AddZerosToDow rewrites its argument in place.
                case axisXType.Dow:
                    IEnumerable<QueryGroupingItem> dowsGroups;
                    if (q.DaysOfWeekAll)
                        dowsGroups = AddZeros(groups, 0, 7);
                    else
                        dowsGroups = AddZerosToDow(groups, new ArrayList(q.m_dowsList));
                    return ConvertToRUSequenceDayFormat(dowsGroups);
            }
            throw new ArgumentException();
		}

        // Здесь мы точно не знаем по какому принципу построены группы
        // Возможно два варианта
        // 1) группы построены по бд и присутсвуют все дни
        // 2) группы построены по выбранным дням

        // В данный момент выполняется вариант 2
        private IEnumerable<QueryGroupingItem> AddZerosToDow(IEnumerable<QueryGroupingItem> groups, ArrayList chosenDows)
        {
            // Rewrites chosenDows in place with modulo 7, so a chosen 7 is padded as key 0, the gr
            // that the weekday query returns for it.
            for (int i = 0; i < chosenDows.Count; i++ )
                 chosenDows[i] = (int)chosenDows[i] % 7;

            return AddZeros(groups, chosenDows);
        }

		/// <summary>
		/// Returns groups unchanged, in its own order, when it already holds zerosCount items;
		/// otherwise it adds one QueryGroupingItem(i) for each key from startIndex to startIndex +
		/// zerosCount - 1, such as 0 to 23 for (0, 24). Union yields groups first and skips later
		/// items the comparer deems equal, so an existing group wins over its padding item. The
		/// result is sorted by Key and materialized as a List.
		/// </summary>
		private IEnumerable<QueryGroupingItem> AddZeros(IEnumerable<QueryGroupingItem> groups, int startIndex, int zerosCount)
		{
            if (groups.Count() == zerosCount)
                return groups;

			List<QueryGroupingItem> lQuery = new List<QueryGroupingItem>();
			for (int i = startIndex; i < zerosCount + startIndex; i++)
			{
				lQuery.Add(new QueryGroupingItem(i));
			}
			return groups.Union(lQuery, new QueryGroupingItemComparer()).OrderBy(g => g.Key).ToList();
		}

		/// <summary>
		/// Same Union and sort as the range overload, with keys taken from chosenItems, which must
		/// hold boxed ints. There is no early return, and groups whose keys are outside chosenItems
		/// stay in the result.
		/// </summary>
		private IEnumerable<QueryGroupingItem> AddZeros(IEnumerable<QueryGroupingItem> groups, ArrayList chosenItems)
		{
			List<QueryGroupingItem> lQuery = new List<QueryGroupingItem>();
			foreach (object item in chosenItems)
			{
				lQuery.Add(new QueryGroupingItem((int)item));
			}
			return groups.Union(lQuery, new QueryGroupingItemComparer()).OrderBy(g => g.Key).ToList();
        }

        /// <summary>
        /// Subtracts 1 from every item of chosenItems in place, so the caller's list changes: [1,
        /// 7] becomes [0, 6] before padding.
        /// </summary>
        private IEnumerable<QueryGroupingItem> AddZeros(IEnumerable<QueryGroupingItem> groups, ArrayList chosenItems, int shift)
        {
            for (int i = 0; i < chosenItems.Count; i++)
                chosenItems[i] = (int)chosenItems[i] - 1;
            return AddZeros(groups, chosenItems);
        }

		/// <summary>
		/// Sets Key 0 to 7 on the item objects themselves and then sorts by Key, so weekday keys 0
		/// to 6 become 1 to 7 with the former 0 last. The new keys persist only when daysGroups
		/// yields the same objects on each enumeration, as the List built by AddZeros does.
		/// </summary>
		private static IEnumerable<QueryGroupingItem> ConvertToRUSequenceDayFormat(IEnumerable<QueryGroupingItem> daysGroups)
		{
			foreach (var dayGroup in daysGroups)
			{
				if (dayGroup.Key == 0)
				{
					dayGroup.Key = 7;
				}
			}
			return daysGroups.OrderBy(gr => gr.Key);
		}



		#region IDataAccess Members


		/// <summary>
		/// Looks a shop up by name. A new name is added as given, while for a known shop only
		/// LastCheckTime is copied onto the stored row before Update, leaving its other stored
		/// values as they were. The result is 0 on both paths.
		/// </summary>
		public int SetShopStatus(Shop shop)
		{
            Repository<Shop> repo = new Repository<Shop>();
            Shop storedShop = new ShopService(repo).GetShopByName(shop.Name);
            if (storedShop == null)  // Такого заведения еще нет
            {
                repo.Add(shop);
                return 0;
            }
            else
            {
                storedShop.LastCheckTime = shop.LastCheckTime;
                repo.Update(storedShop);
            }
            return 0;
		}

		#endregion
	}
}
