using System;
using System.Collections;

namespace StatisticsGraphicsInfrastructure.Mappings
{
    //Notice that class is used by NHibernate wich is require next checkouts:
    //a. It's not sealed,
    //b. All public methods and properties used by NHibernate are virtual,
    //c. It's not required that class itself contain default contractor
    //We inherit class from IComparable only beacause it is a simple way to 
    //make easier than implement LINQ extensions and IComparer or something
    public class Passage : IComparable<Passage>
    {
        public virtual int ID { get; set; }
        public virtual int Incoming { get; set; }
        public virtual int Outgoing { get; set; }
        public virtual Entrance Entrance { get; set; }
        public virtual DateTime Time { get; set; }

        #region DateTime decomposition
        /// <summary>
        /// The derived properties below read from Time; their setters do nothing so NHibernate can
        /// map them without changing Time.
        /// </summary>
        public virtual int Hour
        {
            get { return Time.Hour; }
            set { }
        }
        
        public virtual int DayOfWeek
        {
            // The day number follows .NET, where Sunday is 0 and Saturday is 6.
            get { return (int)Time.DayOfWeek; }
            set { }
        }

        public virtual int Day
        {
            get {return Time.Day;}
            set {}
        }

        public virtual int Month
        {
            get {return Time.Month;}
            set {}
        }

        public virtual int Year
        {
            get { return Time.Year; }
            set { }
        }

        public virtual int Quarter
        {
            get { return Time.Quarter(); }
            set { }
        }

        public virtual int DayOfYear
        {
            get { return Time.DayOfYear; }
            set { }
        }

        public virtual DateTime Date
        {
            get {return Time.Date;}
            set { }
        }

        public virtual DateTime YearMonth
        {
            get {return new DateTime(Time.Year, Time.Month, 1);}
            set { }
        }
        
        public virtual DateTime YearQuarter
        {
            // The first day of the quarter: for example, August 2010 gives 2010-07-01.
            get { return new DateTime(Time.Year, (Time.Month-1)/3*3+1, 1); }
            set { }
        }

        public virtual DateTime YearWeek
        {
            get { return Time.Monday(); }
            set { }
        }

        /// <summary>
        /// Year grouping key: for example, any time in 2010 maps to 2010-01-01.
        /// </summary>
        public virtual DateTime JanuaryFirst
        {
            get { return new DateTime(Time.Year, 1, 1); }
            set { }
        }
        #endregion DateTime decomposition

        #region Setting up heights via hiber
        //No condition or collections support at all so have to make one-to-many or one-to-one
        //direct joins
        public virtual Heights Heights { get; set; }
    #endregion Setting up heights via hiber

        #region Setting up heights via array of ints
        public virtual ArrayList mask { get; set; }
    #endregion Setting up heights via array of ints
    
        #region Default constructor
        /// <summary>
        /// Every new passage gets an empty Heights object, which the caller must save or replace.
        /// </summary>
        public Passage()
        {
            //by default
            this.Heights = new Heights();
        }
        #endregion Default constructor

        #region Comparable interface implementation
        /// <summary>
        /// Orders passages by Time only and ignores the entrance.
        /// </summary>
        int IComparable<Passage>.CompareTo(Passage other)
        {
            if (other.Time > this.Time)
                return -1;

            if (other.Time == this.Time)
                return 0;

            return 1;
        }
        #endregion Comparable interface implementation
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// 1 for January to March, up to 4 for October to December.
        /// </summary>
        public static int Quarter(this DateTime time)
        {
            return (time.Month - 1) / 3 + 1;
        }

        /// <summary>
        /// Midnight of the Monday on or before the time.
        /// </summary>
        public static DateTime Monday(this DateTime time)
        {
            return time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));
        }
    }
}
