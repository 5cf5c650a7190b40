/*
 * Records shop and service bookkeeping times and renames shops. Each method builds its own
 * Repository, looks the row up through a query, then writes it back with Update in a separate
 * session. The lookup result is read before Update runs, because Update opens a new session
 * through NHibernateHelper, and that closes the session the query came from; Update then
 * reattaches the loaded entity. The file also registers SQL Server date functions for HQL and
 * turns an ArrayList into the text of an SQL IN list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using StatisticsGraphicsInfrastructure.Mappings;
using StatisticsGraphicsBusiness;

namespace StatisticsGraphicsInfrastructure
{
    public partial class DBAccess: IDataAccess
    {
        /// <summary>
        /// Returns -1 without writing when no shop has that name, and 1 once the time is stored; if
        /// several shops share the name, the first one the query returns is changed.
        /// </summary>
        public int SetLastSendTime(string shopName, DateTime time)
        {
            var repo = new Repository<Shop>();
            var shopServ = new ShopService(repo);
            var shop = shopServ.GetShopByName(shopName);

            if (shop == null)
                return -1;
            
            shop.LastSendTime = time;
            repo.Update(shop);

            return 1;
        }

        /// <summary>
        /// Returns -1 when no shop has oldName and 0 after the rename; newName is written as given.
        /// </summary>
        public int ChangeShopName(string oldName, string newName)
        {
          var repo = new Repository<Shop>();
            var shopServ = new ShopService(repo);
            var shop = shopServ.GetShopByName(oldName);

            if(shop == null)
              return -1;

            shop.Name = newName;
            repo.Update(shop);

            return 0;
        }

        /// <summary>
        /// Keeps the service time in the first Service row: with no row, one is created and saved
        /// by Add, otherwise the row is updated; both paths store local time from DateTime.Now.
        /// </summary>
        public void SetLastLoadTime()
        {
          var repo = new Repository<Service>();
          var serv = repo.GetEntities().FirstOrDefault();
            
          if(serv==null)
            {
              serv = new Service();
              serv.LastLoadTime = DateTime.Now;
              repo.Add(serv);
              
              return;
            }

          serv.LastLoadTime = DateTime.Now;
          repo.Update(serv);
        }

        /// <summary>
        /// Totals one group of passages under its date key; for example, two passages with Incoming
        /// 3 and 2 and Outgoing 1 and 4 give Incoming 5 and Outgoing 5.
        /// </summary>
        internal static GroupingItem ToGroupingItem(IGrouping<DateTime, Passage> gr)
        {
          return new GroupingItem { Key = gr.Key, 
                                    Incoming = gr.Sum(p => p.Incoming), 
                                    Outgoing = gr.Sum(p => p.Outgoing) 
                                  };
        }

    }

    /// <summary>
    /// Adds named functions to the SQL Server 2008 dialect so queries can call datepart, datediff
    /// and dateadd with SQL Server date parts; each template puts the call's argument in place of
    /// ?1.
    /// </summary>
    public class ExtendedMsSqlDialect : NHibernate.Dialect.MsSql2008Dialect
    {
        public ExtendedMsSqlDialect()
        {
            RegisterFunction("weekday", 
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32, 
                        "datepart(weekday, ?1)")
                      );

            // dw is the T-SQL abbreviation of weekday, so this and the function above produce the
            // same value, which follows the server's DATEFIRST setting.
            RegisterFunction("dw",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datepart(dw, ?1)")
                      );


            RegisterFunction("week",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datepart(week, ?1)")
                      );

            RegisterFunction("dayofyear",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datepart(dayofyear, ?1)")
                      );
            RegisterFunction("quarter",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datepart(quarter, ?1)")
                      );

            // datediff from 0, which SQL Server reads as 1900-01-01, numbers each period since
            // then: for 2010-08-15, DateDiffMonth gives 110*12+7 = 1327, and DateAddMonth of 1327
            // gives back 2010-08-01.
            RegisterFunction("DateDiffDat",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datediff(day, 0, ?1)")
                      );

            RegisterFunction("DateDiffWeek",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datediff(week, 0, ?1)")
                      );

            RegisterFunction("DateDiffMonth",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datediff(month, 0, ?1)")
                      );

            RegisterFunction("DateDiffQuarter",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.Int32,
                        "datediff(quarter, 0, ?1)")
                      );

            // dateadd of a key to 0 turns the numeric key back into the first day of its period.
            RegisterFunction("DateAddDay",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.DateTime,
                        "dateadd(day, ?1, 0)")
                      );


            RegisterFunction("DateAddWeek",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.DateTime,
                        "dateadd(week, ?1, 0)")
                      );

            RegisterFunction("DateAddMonth",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.DateTime,
                        "dateadd(month, ?1, 0)")
                      );

            RegisterFunction("DateAddQuarter",
                      new NHibernate.Dialect.Function.SQLFunctionTemplate(
                        NHibernate.NHibernateUtil.DateTime,
                        "dateadd(quarter, ?1, 0)")
                      );
      }
    }

    public static class ArrayListExt
    {
      /// <summary>
      /// Builds the parenthesised list for an SQL IN clause from each item's ToString, unquoted, so
      /// [3, 7] gives "( 3, 7)"; a null item throws at ToString.
      /// </summary>
      public static string ToSqlInArgumentString(this ArrayList list)
      {
        StringBuilder sb = new StringBuilder();
        
        sb.Append("( ");

        foreach (var item in list)
          {
          sb.Append(item.ToString());
          sb.Append(", ");
        }
        
        // Drops the trailing ", " left after the last item; an empty list gives "( NULL)", which
        // matches no value.
        if (list.Count == 0)
          sb.Append("NULL");
        else
          sb.Remove(sb.Length-2, 2);
        sb.Append(")");
        
        return sb.ToString();
      }
    }

}
