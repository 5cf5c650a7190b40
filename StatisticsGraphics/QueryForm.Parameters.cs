using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StatisticsGraphicsBusiness;
using ZedGraph;

namespace StatisticsGraphics
{
	public partial class QueryForm
	{
		/// <summary>
		/// Initial state once the tags are read: the counters tree, the statistics' time range and
		/// years, every filter set to "all", and the first query selected.
		/// </summary>
		private void DecorateGUI()
		{
			UpdateTreeView();
			// The chart's captions, as removeButton_Click gives its fresh pane.
			zedGraphControlStatistics.GraphPane = new GraphPane(zedGraphControlStatistics.GraphPane.Rect, null,
				MyResources.GetString("DateText"), MyResources.GetString("PeopleCountText"));

			DateTime start = DateTime.Today;
			DateTime finish = DateTime.Today;
			GetStartAndFinishDates(ref start, ref finish);
			m_start = m_curStart = start;
			m_finish = m_curFinish = finish;

			m_years.Clear();
			m_yearsCheck.Clear();
			for (int year = start.Year; year <= finish.Year; ++year)
			{
				m_years.Add(year);
				m_yearsCheck.Add(true);
			}
			FillAll(m_months, 12);
			FillAll(m_days, 31);
			FillAll(m_dows, 7);
			FillAll(m_hours, 24);
			FillAll(m_heights, 27);

			// Items in GraphVariants order, so the index is the variant.
			typeComboBox.Items.Add(MyResources.GetString("EnterText"));
			typeComboBox.Items.Add(MyResources.GetString("ExitText"));
			typeComboBox.Items.Add(MyResources.GetString("EnterExitText"));
			typeComboBox.SelectedIndex = 0;

			// Adding and switching queries are enabled by the first successful run.
			addButton.Enabled = false;
			removeButton.Enabled = false;
			variantsComboBox.Enabled = false;

			QueryParameters q = new QueryParameters();
			q.m_name = MyResources.GetString("QueryText") + m_queriesCount;
			SaveParameters(q);
			m_queries.Add(q);
			variantsComboBox.Items.Add(q.m_name);
			variantsComboBox.SelectedIndex = 0;
		}

		private static void FillAll(ArrayList mask, int count)
		{
			mask.Clear();
			for (int i = 0; i < count; ++i)
				mask.Add(1);
		}

		/// <summary>
		/// The values whose mask entry is 1, each as index + first.
		/// </summary>
		private static ArrayList Chosen(ArrayList mask, int first)
		{
			ArrayList chosen = new ArrayList();
			for (int i = 0; i < mask.Count; ++i)
				if ((int)mask[i] == 1)
					chosen.Add(i + first);
			return chosen;
		}

		/// <summary>
		/// The form's choices into q: the masks as the pickers edit them, and the lists DBAccess
		/// filters by (years, months 1-12, days 1-31, days of week 1 = Monday to 7, hours 0-23, and
		/// the 27-entry heights mask itself).
		/// </summary>
		private void SaveParameters(QueryParameters q)
		{
			q.m_years = new ArrayList(m_years);
			q.m_yearsCheck = new ArrayList(m_yearsCheck);
			q.m_months = new ArrayList(m_months);
			q.m_days = new ArrayList(m_days);
			q.m_dows = new ArrayList(m_dows);
			q.m_hours = new ArrayList(m_hours);
			q.m_heights = new ArrayList(m_heights);

			q.m_yearsList = new ArrayList();
			for (int i = 0; i < m_years.Count; ++i)
				if ((bool)m_yearsCheck[i])
					q.m_yearsList.Add(m_years[i]);
			q.m_monthsList = Chosen(m_months, 1);
			q.m_daysList = Chosen(m_days, 1);
			q.m_dowsList = Chosen(m_dows, 1);
			q.m_hoursList = Chosen(m_hours, 0);
			q.m_heightsList = new ArrayList(m_heights);
			q.m_monthsAll = !m_months.Contains(0);
			q.m_daysAll = !m_days.Contains(0);
			q.m_dowsAll = !m_dows.Contains(0);
			q.m_hoursAll = !m_hours.Contains(0);
			q.m_heightsAll = !m_heights.Contains(0);

			q.m_start = (DateTime)m_start;
			q.m_finish = (DateTime)m_finish;
			q.m_curStart = (DateTime)m_curStart;
			q.m_curFinish = (DateTime)m_curFinish;

			q.m_graphv = (GraphVariants)typeComboBox.SelectedIndex;
			if (yearRadioButton.Checked)
				q.m_x = axisXType.Year;
			else if (quarterRadioButton.Checked)
				q.m_x = axisXType.Quarter;
			else if (monthRadioButton.Checked)
				q.m_x = axisXType.Month;
			else if (dayRadioButton.Checked)
				q.m_x = axisXType.Day;
			else if (dowRadioButton.Checked)
				q.m_x = axisXType.Dow;
			else
				q.m_x = axisXType.Hour;

			if (sumRadioButton.Checked)
				q.m_y = axisYType.Sum;
			else if (minRadioButton.Checked)
				q.m_y = axisYType.Min;
			else if (maxRadioButton.Checked)
				q.m_y = axisYType.Max;
			else
				q.m_y = axisYType.Avg;

			q.m_isSum = m_isSum;
			q.m_selectedTags = new List<string>(m_selectedTags);
		}

		/// <summary>
		/// q back into the form. The form edits copies, so q keeps its choices until saved again.
		/// </summary>
		private void LoadParameters(QueryParameters q)
		{
			m_years = new ArrayList(q.m_years);
			m_yearsCheck = new ArrayList(q.m_yearsCheck);
			m_months = new ArrayList(q.m_months);
			m_days = new ArrayList(q.m_days);
			m_dows = new ArrayList(q.m_dows);
			m_hours = new ArrayList(q.m_hours);
			m_heights = new ArrayList(q.m_heights);

			yearsTextBox.Text = yearsToText(m_yearsCheck, m_years);
			monthsTextBox.Text = monthsToText(m_months);
			daysTextBox.Text = daysToText(m_days);
			dowsTextBox.Text = dowsToText(m_dows);
			hoursTextBox.Text = hoursToText(m_hours);
			// As updateHeightsChecked writes it.
			heightsTextBox.Text = m_heights.Contains(0) ? "Chosen" : MyResources.GetString("AllText");

			m_start = q.m_start;
			m_finish = q.m_finish;
			updateTimeBounds(q.m_curStart, q.m_curFinish);

			typeComboBox.SelectedIndex = (int)q.m_graphv;
			SetRBX(q.m_x);
			SetRBY(q.m_y);
			m_isSum = q.m_isSum;
			rbSum.Checked = q.m_isSum;
			rbSeparately.Checked = !q.m_isSum;

			m_selectedTags = new List<string>(q.m_selectedTags);
			UpdateTreeView();
		}

		/// <summary>
		/// The X values of q's axis: the ones chosen in its filter, or with full, every value of the
		/// axis (every year of the statistics), so that several queries share slots.
		/// </summary>
		private static ArrayList GetKeys(QueryParameters q, bool full)
		{
			switch (q.m_x)
			{
				case axisXType.Hour:
					return full || q.m_hoursAll ? Range(0, 24) : q.m_hoursList;
				case axisXType.Day:
					return full || q.m_daysAll ? Range(1, 31) : q.m_daysList;
				case axisXType.Dow:
					return full || q.m_dowsAll ? Range(1, 7) : q.m_dowsList;
				case axisXType.Month:
					return full || q.m_monthsAll ? Range(1, 12) : q.m_monthsList;
				case axisXType.Quarter:
					return Range(1, 4);
				default:
					return full ? q.m_years : q.m_yearsList;
			}
		}

		/// <summary>
		/// count values from first on.
		/// </summary>
		private static ArrayList Range(int first, int count)
		{
			return new ArrayList(Enumerable.Range(first, count).ToList());
		}

		private string[] KeysToLabels(axisXType x, ArrayList keys)
		{
			string[] labels = new string[keys.Count];
			for (int i = 0; i < keys.Count; ++i)
			{
				int key = (int)keys[i];
				if (x == axisXType.Hour)
					labels[i] = TimeInterval.intToHour(key);
				else if (x == axisXType.Dow)
					labels[i] = dowToLabel(key);
				else if (x == axisXType.Month)
					labels[i] = monthToLabel(key);
				else
					labels[i] = key.ToString();
			}
			return labels;
		}

		/// <summary>
		/// One label per value DBAccess returns for q.
		/// </summary>
		public string[] GetReducedLabels(QueryParameters q)
		{
			return KeysToLabels(q.m_x, GetKeys(q, false));
		}

		public string[] GetAllLabels(QueryParameters q)
		{
			return KeysToLabels(q.m_x, GetKeys(q, true));
		}

		public int GetCount(QueryParameters q)
		{
			return GetKeys(q, true).Count;
		}

		/// <summary>
		/// Spreads output outputIndex of q over every slot of the axis; slots q did not choose get 0.
		/// </summary>
		public void FillResultsAndSecondResults(QueryParameters q, int outputIndex, double[] results, double[] secondResults)
		{
			ArrayList all = GetKeys(q, true);
			ArrayList own = GetKeys(q, false);
			for (int i = 0; i < all.Count; ++i)
				FillingResultsAndSecondResults(i, (int)all[i], all.Count, own, q.Output[outputIndex].m_firstResults,
					q.Output[outputIndex].m_secondResults, results, secondResults);
		}

		/// <summary>
		/// The header line of GetQueryData's columns: the X axis, then each output's series named as
		/// on the chart.
		/// </summary>
		public string GetQueryLegend(QueryParameters q, string separator)
		{
			string[] axisTexts = { "HourText", "DayText", "DowText", "MonthText", "QuarterText", "YearText" };
			StringBuilder builder = new StringBuilder(MyResources.GetString(axisTexts[(int)q.m_x]));
			for (int k = 0; k < q.Output.Count; ++k)
			{
				string name = q.m_isSum ? q.m_name + GetSumLabel(q.m_selectedTags) : q.m_name + " " + q.m_selectedTags[k];
				builder.Append(separator);
				builder.Append(q.m_graphv == GraphVariants.EXIT_GRAPH ? GetLegendEXIT(name) : GetLegendENTER(name));
				if (q.m_graphv == GraphVariants.ENTER_EXIT_GRAPH)
					builder.Append(separator).Append(GetLegendEXIT(name));
			}
			builder.AppendLine("");
			return builder.ToString();
		}

		private void timeIntervalButton_Click(object sender, EventArgs e)
		{
			if (variantsComboBox.SelectedIndex != -1)
				((QueryParameters)m_queries[variantsComboBox.SelectedIndex]).m_isExecute = false;

			ChangeInterval changeInterval = new ChangeInterval();
			changeInterval.m_start = m_start;
			changeInterval.m_finish = m_finish;
			changeInterval.m_curStart = m_curStart;
			changeInterval.m_curFinish = m_curFinish;
			changeInterval.update = new SetTimeBounds(updateTimeBounds);
			Enabled = false;

			changeInterval.MdiParent = MdiParent;
			changeInterval.m_form = this;
			changeInterval.Show();
		}

		/// <summary>
		/// The period the query is filtered by, shown on the button that opens its picker.
		/// </summary>
		public void updateTimeBounds(ValueType start, ValueType finish)
		{
			m_curStart = start;
			m_curFinish = finish;
			timeIntervalButton.Text = ((DateTime)start).ToString("d") + " - " + ((DateTime)finish).ToString("d");
		}

		/// <summary>
		/// Back from a picker: the query window becomes the active one again.
		/// </summary>
		private void QueryForm_EnabledChanged(object sender, EventArgs e)
		{
			if (Enabled)
				Activate();
		}
	}
}
