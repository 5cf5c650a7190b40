/*
 * Creates the NHibernate session factory once from the application's configuration and hands out
 * sessions, keeping only the latest one in a static field. Opening a session closes the previous
 * one, so callers must finish with a session before anyone opens another. Also maps the chart step
 * and axis enums to LINQ key expressions over the date properties of Passage.
 */
using NHibernate;
using NHibernate.Cfg;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure.Mappings;
using System;
using System.Linq.Expressions;

namespace StatisticsGraphicsInfrastructure
{
  public static class NHibernateHelper
  {
    private static ISessionFactory sessionFactory;
    private static ISession session;

    /// <summary>
    /// lazy created Session Factory
    /// </summary>
    private static ISessionFactory SessionFactory
    {
      get
      {
        if (sessionFactory == null)
        {
          Configuration config = new Configuration();
          // Reads NHibernate's default configuration source.
          config.Configure();

          sessionFactory =config.BuildSessionFactory();
        }

        return sessionFactory;
      }
    }

    /// <summary>
    /// Closes the current session if it is open and opens a new one.
    /// </summary>
    /// <returns>new session from current session factory</returns>
    public static ISession OpenSession()
    {
      if (session != null && session.IsOpen)
        session.Close();

      session = SessionFactory.OpenSession();

      return session;
    }
  }

  internal static class PassageGroupings
  {
    /// <summary>
    /// Keys each passage by the first day of its period: a Thursday, 2010-08-19, goes to 2010-08-16
    /// for WEEK, 2010-08-01 for MONTH and 2010-07-01 for QUARTER. Any other value throws
    /// ArgumentException.
    /// </summary>
    public static Expression<Func<Passage, DateTime>> GraphGrouping(StepVariants stepv)
    {
       switch(stepv)
       {
         case StepVariants.DAY:
            return  p => p.Date;

          case StepVariants.WEEK:
            return    p => p.YearWeek;

          case StepVariants.MONTH:
            return   p => p.YearMonth;

          case StepVariants.QUARTER:
            return   p => p.YearQuarter;

          case StepVariants.YEAR:
            return   p => p.JanuaryFirst;

          default:
                  throw new ArgumentException();
         }
    }

    /// <summary>
    /// Keys by a single number, so the same month in different years shares a key; Dow follows
    /// DayOfWeek, with Sunday as 0. Any other value throws ArgumentException.
    /// </summary>
    public static Expression<Func<Passage, int>> QueryGrouping(axisXType xType)
    {
        switch(xType)
      {
        case axisXType.Hour:
          return p => p.Hour;

        case axisXType.Day:
            return p => p.Day;

        case axisXType.Dow:
            return p => p.DayOfWeek;

        case axisXType.Month:
            return p => p.Month;

        case axisXType.Quarter:
            return p => p.Quarter;

        case axisXType.Year:
            return p => p.Year;

        default:
            throw new ArgumentException();
      }

       
    }
  }
}
