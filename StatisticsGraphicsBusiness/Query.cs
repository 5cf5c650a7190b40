/*
 * Holds the inputs and results of one statistics query. QueryParametersInput gathers the date
 * window, the graph variant, the X and Y axis choices, and the filter lists with their flags.
 * QueryParameters wraps one input object and a list of outputs. Its m_-named properties read and
 * write that input's fields, so a value set through either path is seen through both.
 * QueryParameters also has its own date fields and lists, which are separate from the input's and
 * are not synchronised with them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace StatisticsGraphicsBusiness
{
    /// <summary>
    /// Stored in QueryParametersInput.m_x; a new input starts at Hour, the zero value.
    /// </summary>
    public enum axisXType
    {
        Hour,
        Day,
        Dow,
        Month,
        Quarter,
        Year
    }
    /// <summary>
    /// Stored in QueryParametersInput.m_y; a new input starts at Avg, the zero value.
    /// </summary>
    public enum axisYType
    {
        Avg,
        Sum,
        Min,
        Max
    }

    /// <summary>
    /// Filters and axis choices for one statistics query; each filter list pairs with an "All" flag,
    /// and while that flag is set the list does not filter.
    /// </summary>
    public class QueryParametersInput
    {
        /// <summary>
        /// Nothing here checks that start precedes finish; both hold DateTime.MinValue until set.
        /// </summary>
        public DateTime m_curStart;
        public DateTime m_curFinish;

        public GraphVariants m_graphv;
        public axisXType m_x;
        public axisYType m_y;

        /// <summary>
        /// Untyped lists; their element type is fixed only by whoever fills and reads them.
        /// </summary>
        public ArrayList m_yearsList;
        public ArrayList m_monthsList;
        public ArrayList m_daysList;
        public ArrayList m_dowsList;
        public ArrayList m_hoursList;
        public ArrayList m_heightsList;

        /// <summary>
        /// Only five flags exist, so the years list has no matching All switch.
        /// </summary>
        public bool m_monthsAll;
        public bool m_dowsAll;
        public bool m_daysAll;
        public bool m_hoursAll;
        public bool m_heightsAll;

        /// <summary>
        /// MonthAll and DaysOfWeekAll wrap m_monthsAll and m_dowsAll, though their names differ
        /// from the fields.
        /// </summary>
        public bool MonthAll
        {
            get { return m_monthsAll; }
            set { m_monthsAll = value; }
        }
        public bool DaysOfWeekAll
        {
            get { return m_dowsAll; }
            set { m_dowsAll = value; }
        }
        public bool DaysAll
        {
            get { return m_daysAll; }
            set { m_daysAll = value; }
        }
        public bool HoursAll
        {
            get { return m_hoursAll; }
            set { m_hoursAll = value; }
        }
        public bool HeightsAll
        {
            get { return m_heightsAll; }
            set { m_heightsAll = value; }
        }
        

        public GraphVariants GraphVariant
        {
            get { return m_graphv; }
            set { m_graphv = value; }
        }
        public axisXType XType
        {
            get { return m_x; }
            set { m_x = value; }
        }
        public axisYType YType
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public DateTime StartTime
        {
            get { return m_curStart; }
            set { m_curStart = value; }
        }
        public DateTime FinishTime
        {
            get { return m_curFinish; }
            set { m_curFinish = value; }
        }

        /// <summary>
        /// All six lists start empty and non-null, while every flag starts false; a list can still
        /// become null later through its public field or a forwarding setter.
        /// </summary>
        public QueryParametersInput()
        {
            m_yearsList = new ArrayList();
            m_monthsList = new ArrayList();
            m_daysList = new ArrayList();
            m_dowsList = new ArrayList();
            m_hoursList = new ArrayList();
            m_heightsList = new ArrayList();
        }
    }

    /// <summary>
    /// Two result lists: incoming counts first and outgoing counts second, swapped for EXIT_GRAPH;
    /// IsEmpty looks only at the first.
    /// </summary>
    public class QueryParametersOutput
    {
        public ArrayList m_firstResults;
        public ArrayList m_secondResults;

        /// <summary>
        /// Both lists start empty, so an output appended as is leaves IsEmpty true.
        /// </summary>
        public QueryParametersOutput()
        {
            m_firstResults = new ArrayList();
            m_secondResults = new ArrayList();
        }
    }

    /// <summary>
    /// Named, saved query; the m_-named properties below forward to m_input so callers keep
    /// field-style access.
    /// </summary>
    public class QueryParameters
    {
        public string m_name;

        /// <summary>
        /// These are separate from m_curStart and m_curFinish, which forward to m_input; changing
        /// one pair leaves the other unchanged.
        /// </summary>
        public DateTime m_start;
        public DateTime m_finish;
        /// <summary>
        /// These lists belong to this object, not to m_input, so m_years and m_yearsList are two
        /// different lists; m_yearsCheck has no counterpart in the input.
        /// </summary>
        public ArrayList m_years;
        public ArrayList m_yearsCheck;
        public ArrayList m_months;
        public ArrayList m_days;
        public ArrayList m_dows;
        public ArrayList m_hours;
        public ArrayList m_heights;

        public bool m_isExecute;
        public bool m_isSum;
        /// <summary>
        /// No constructor assigns this field, so it stays null until a caller sets it.
        /// </summary>
        public List<string> m_selectedTags;

        private QueryParametersInput m_input;
        private List<QueryParametersOutput> m_output;

        /// <summary>
        /// The property has no setter, so the wrapped input stays the same object for this
        /// instance's lifetime, although its fields can still change.
        /// </summary>
        public QueryParametersInput Input
        {
            get { return m_input; }
        }

        /// <summary>
        /// The setter accepts null or any list; with null, IsEmpty returns true instead of
        /// throwing.
        /// </summary>
        public List<QueryParametersOutput> Output
        {
            get { return m_output; }
            set { m_output = value; }
        }

        /// <summary>
        /// Empty when there is no output, or when the first output's first results are empty; later
        /// entries are not checked.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (m_output == null)
                    return true;

                if (m_output.Count == 0)
                    return true;

                // Assumes m_output[0] and its list are non-null; setting Output to a list holding
                // null makes this throw.
                if (m_output[0].m_firstResults.Count == 0)
                    return true; 

                return false;
            }
        }
        
        /// <summary>
        /// Each list here is created empty; m_name and m_selectedTags stay null and the bool flags
        /// stay false.
        /// </summary>
        public QueryParameters()
        {
            m_input = new QueryParametersInput();
            m_output = new List<QueryParametersOutput>();
            m_years = new ArrayList();
            m_yearsCheck = new ArrayList();
            m_months = new ArrayList();
            m_days = new ArrayList();
            m_dows = new ArrayList();
            m_hours = new ArrayList();
            m_heights = new ArrayList();
        }

        /// <summary>
        /// Stores straight into m_input, so it always shares a value with Input.StartTime.
        /// </summary>
        public DateTime m_curStart
        {
            get { return m_input.m_curStart; }
            set { m_input.m_curStart = value; }
        }

        public DateTime m_curFinish
        {
            get { return m_input.m_curFinish; }
            set { m_input.m_curFinish = value; }
        }

        public GraphVariants m_graphv
        {
            get { return m_input.m_graphv; }
            set { m_input.m_graphv = value; }
        }

        public axisXType m_x
        {
            get { return m_input.m_x; }
            set { m_input.m_x = value; }

        }

        public axisYType m_y
        {
            get { return m_input.m_y; }
            set { m_input.m_y = value; }

        }

        /// <summary>
        /// Replacing the list swaps it inside m_input, so Input.m_yearsList returns the new list
        /// too; a null assigned here reaches the input unchanged.
        /// </summary>
        public ArrayList m_yearsList
        {
            get { return m_input.m_yearsList; }
            set { m_input.m_yearsList = value; }
        }

        public ArrayList m_monthsList
        {
            get { return m_input.m_monthsList; }
            set { m_input.m_monthsList = value; }
        }

        public ArrayList m_daysList
        {
            get { return m_input.m_daysList; }
            set { m_input.m_daysList = value; }
        }

        public ArrayList m_dowsList
        {
            get { return m_input.m_dowsList; }
            set { m_input.m_dowsList = value; }
        }

        public ArrayList m_hoursList
        {
            get { return m_input.m_hoursList; }
            set { m_input.m_hoursList = value; }
        }

        public ArrayList m_heightsList
        {
            get { return m_input.m_heightsList; }
            set { m_input.m_heightsList = value; }
        }

        /// <summary>
        /// The All flags forward to the input as well, so setting m_monthsAll here is read back by
        /// Input.MonthAll.
        /// </summary>
        public bool m_monthsAll
        {
            get { return m_input.m_monthsAll; }
            set { m_input.m_monthsAll = value; }
        }

        public bool m_dowsAll
        {
            get { return m_input.m_dowsAll; }
            set { m_input.m_dowsAll = value; }
        }

        public bool m_daysAll
        {
            get { return m_input.m_daysAll; }
            set { m_input.m_daysAll = value; }
        }

        public bool m_hoursAll
        {
            get { return m_input.m_hoursAll; }
            set { m_input.m_hoursAll = value; }
        }

        public bool m_heightsAll
        {
            get { return m_input.m_heightsAll; }
            set { m_input.m_heightsAll = value; }
        }

    }
}
