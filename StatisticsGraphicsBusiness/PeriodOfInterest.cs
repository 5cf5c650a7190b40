/*
 * Tracks the time window, step and interval type that graph parameters carry, and the order of
 * calls matters. SetIntervalType resets the step to a default for that type and recomputes the
 * finish from the start. SetStep switches the type to Custom, so later date setters stop moving
 * the other end. Both clear m_dateList.
 */
using System;
using System.Collections.Generic;

namespace StatisticsGraphicsBusiness
{
    public enum IntervalType
    {
        Day,
        Week,
        Month,
        Quarter,
        Year,
        Custom,
        Heights
    }

    /// <summary>
    /// Time window shown on the graph: for types other than Custom and Heights the finish is always
    /// one interval after the start, and changing either end moves the other.
    /// </summary>
    public class PeriodOfInterest
    {
        private DateTime m_startDate;
        private DateTime m_finishDate;
        private StepVariants m_stepv;

        private IntervalType m_intervalType;

        /// <summary>
        /// Public list that this class only clears, on every step change and on each real change of
        /// interval type.
        /// </summary>
        public List<DateTime> m_dateList;

        //конструктор по умолчанию
        //инициализирует начало с 1 числа текущего месяца
        //тип интервала - месяц
        public PeriodOfInterest()
        {
            m_startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // The finish is the first of the next month and the step is DAY, the same pair
            // SetIntervalType would pick for Month.
            m_finishDate = m_startDate.AddMonths(1);
            m_stepv = StepVariants.DAY;

            m_dateList = new List<DateTime>();
            m_intervalType = IntervalType.Month;
        }

        public DateTime GetStartDate()
        {
            return m_startDate;
        }

        public DateTime GetFinishDate()
        {
            return m_finishDate;
        }

        public StepVariants GetStep()
        {
            return m_stepv;
        }

        public IntervalType GetIntervalType()
        {
            return m_intervalType;
        }


        //добавляет или вычитает из данной даты интервал(день,месяц,...)
        private DateTime ModifyDateUsingInterval(DateTime date, bool doAdd)
        {
            // Moves by one unit of the current interval type, backwards when doAdd is false.
            // Month-based moves clamp the day, so January 31 plus one Month gives the last day of
            // February. Custom and Heights have no fixed length and throw.
            int toAdd = 1;
            if (!doAdd)
            {
                toAdd = -1;
            }

            DateTime res = date;

            switch (m_intervalType)
            {
                case IntervalType.Day:
                    res = res.AddDays(toAdd);
                    break;
                case IntervalType.Week:
                    res = res.AddDays(toAdd * 7);
                    break;
                case IntervalType.Month:
                    res = res.AddMonths(toAdd);
                    break;
                case IntervalType.Quarter:
                    res = res.AddMonths(toAdd * 3);
                    break;
                case IntervalType.Year:
                    res = res.AddYears(toAdd);
                    break;
                default:
                    throw new Exception("AddInterval called with custom type");
            }

            return res;
        }

        public bool SetStartDate(DateTime start)
        {
            m_startDate = start;
            // For fixed types the finish follows the start and true is always returned. For Custom
            // and Heights the start is stored even when it lies after the finish, and false only
            // reports that order. Equal dates are accepted.
            if (m_intervalType != IntervalType.Custom && m_intervalType != IntervalType.Heights)
            {
                m_finishDate = ModifyDateUsingInterval(m_startDate, true);
            }
            else
                if (m_finishDate.CompareTo(start) < 0)
                {
                    return false;
                }

            return true;
        }

        public bool SetFinishDate(DateTime finish)
        {
            m_finishDate = finish;
            if (m_intervalType != IntervalType.Custom && m_intervalType != IntervalType.Heights)
            {
                // Going back from the finish can differ from going forward. With Month, finish
                // March 31 gives start February 28 or 29, and setting that start again gives
                // finish March 28 or 29.
                m_startDate = ModifyDateUsingInterval(m_finishDate, false);
            }
            else
                if (finish.CompareTo(m_startDate) < 0)
                {
                    return false;
                }

            return true;
        }

        public void SetStep(StepVariants step)
        {
            m_stepv = step;
            // Any explicit step turns the window into Custom, so it no longer snaps to whole
            // intervals.
            m_intervalType = IntervalType.Custom;
            m_dateList.Clear();
        }

        public void SetIntervalType(IntervalType type)
        {
            // When the type is unchanged, returns before the list is cleared or the dates and step
            // are touched.
            if (m_intervalType == type)
            {
                return;
            }

            m_intervalType = type;

            m_dateList.Clear();

            //если не custom
            if (m_intervalType != IntervalType.Custom && m_intervalType != IntervalType.Heights)
            {
                // The start stays put and only the finish is recomputed. The step then gets its
                // default: Day by hour, Week and Month by day, Quarter by week, Year by month.
                m_finishDate = ModifyDateUsingInterval(m_startDate, true);

                switch (m_intervalType)
                {
                    case IntervalType.Day:
                        m_stepv = StepVariants.HOUR;
                        break;
                    case IntervalType.Week:
                        m_stepv = StepVariants.DAY;
                        break;
                    case IntervalType.Month:
                        m_stepv = StepVariants.DAY;
                        break;
                    case IntervalType.Quarter:
                        m_stepv = StepVariants.WEEK;
                        break;
                    case IntervalType.Year:
                        m_stepv = StepVariants.MONTH;
                        break;
                    default:
                        // Custom and Heights do not reach here.
                        return;
                }
            }
            //если custom, то шаг и даты не меняются
        }
    };
}
