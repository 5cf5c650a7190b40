/*
 * Holds one series of integer counts for a tag and direction flag over a start–finish range split
 * by a step, and advances dates by that step. Each public construction draws a fresh id from a
 * shared static counter. The two copy factories both duplicate every field and the counter list,
 * and either keep the source id or draw a new one.
 */
using System;
using System.Collections.Generic;

namespace StatisticsGraphicsBusiness
{
    public enum StepVariants
    {
        HOUR,
        DAY,
        WEEK,
        MONTH,
        QUARTER,
        YEAR
    };

    public class CountsSequence
    {
        /// <summary>
        /// Shared by all instances, so ids run 0, 1, 2, ... in the order of construction and
        /// unique-id copying.
        /// </summary>
        static private int nextId = 0;

        public int m_id;
        private string m_label;
        private string m_tag;
        public bool m_isIn;
        
        public DateTime m_startDate;
        public DateTime m_finishDate;
        public StepVariants m_stepv;
        /// <summary>
        /// Stays null after the public constructor because callers fill it directly; a copy keeps
        /// null when its source has null.
        /// </summary>
        public List<int> m_counters;

        public List<int> Counters
        {
            get { return m_counters; }
        }

        public CountsSequence(string tag, bool isIn, DateTime startDate, DateTime finishDate, StepVariants stepv)
        {
            InitId();

            m_label = "";
            m_tag = tag;
            m_startDate = startDate;
            m_finishDate = finishDate;
            m_stepv = stepv;
            m_isIn = isIn;

            m_counters = null;
        }

        /// <summary>
        /// The copy gets its own counter list but the same m_id, so the id no longer tells the two
        /// apart.
        /// </summary>
        public static CountsSequence CreateCopyWithSameID(CountsSequence src)
        {
            return new CountsSequence(src);
        }

        public static CountsSequence CreateCopyWithUniqueID(CountsSequence src)
        {
            // The private constructor copies the source id first, and InitId then overwrites it
            // with the next counter value.
            CountsSequence newSeq = new CountsSequence(src);
            newSeq.InitId();

            return newSeq;
        }

        public string Label
        {
            get { return m_label; }
            set { m_label = value; }
        }


        public static DateTime GetNewDate(DateTime curDate, StepVariants stepv)
        {
            switch (stepv)
            {
                case StepVariants.DAY:
                    return curDate.AddDays(1.0);
                case StepVariants.HOUR:
                    {
                        return curDate.AddHours(1.0);
                    }
                case StepVariants.MONTH:
                    return curDate.AddMonths(1);
                case StepVariants.QUARTER:
                    return curDate.AddMonths(3);
                case StepVariants.WEEK:
                    {
                        // Lands on the next Monday. DayOfWeek counts Sunday as 0, so a Wednesday
                        // (3) gives 8 - 3 = 5 days and a Monday (1) gives 7. Sunday would give 8
                        // and skip a week, hence the separate case below. The time of day is kept.
                        int offset = 8 - (int)curDate.DayOfWeek;

                        if (curDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            return curDate.AddDays(1);
                        }

                        return curDate.AddDays(offset);
                    }
                case StepVariants.YEAR:
                    return curDate.AddYears(1);
                default:
                    // Reached only for values outside the enum, and the result is
                    // DateTime.MinValue.
                    return new DateTime();
            }
        }

        private void InitId()
        {
            m_id = nextId++;
        }

        private CountsSequence(CountsSequence src)
        {
            m_id = src.m_id;
            m_label = src.m_label;
            m_tag = src.m_tag;
            m_startDate = src.m_startDate;
            m_finishDate = src.m_finishDate;
            m_stepv = src.m_stepv;
            m_isIn = src.m_isIn;

            m_counters = null;

            if (src.m_counters != null)
            {
                m_counters = new List<int>();

                for (int i = 0; i < src.m_counters.Count; i++)
                {
                    m_counters.Add(src.m_counters[i]);
                }
            }
        }
    }

}
