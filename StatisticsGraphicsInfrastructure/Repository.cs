/*
 * Generic NHibernate store: each write opens a session, runs in one committed transaction and
 * disposes the session, while reads return a query over a session that stays open. Every call goes
 * through NHibernateHelper.OpenSession, which closes the session left by any earlier call, so a
 * query from GetEntities must be enumerated before the next repository call.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;

namespace StatisticsGraphicsInfrastructure
{
    public class Repository<T> where T : class
    {
        public void Add(T entity)
        {
            using (var session = NHibernateHelper.OpenSession())
            {
                using (var transaction = session.BeginTransaction())
                {
                    session.Save(entity);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Saves the whole list in one transaction, committing once after the last Save.
        /// </summary>
        public void Add(IList<T> entities)
        {
            using (var session = NHibernateHelper.OpenSession())
            {
                using (var transaction = session.BeginTransaction())
                {
                    foreach (T entity in entities)
                    {
                        session.Save(entity);
                    }
                    transaction.Commit();
                }
            }
        }

        public void Update(T entity)
        {
            using (var session = NHibernateHelper.OpenSession())
            {
                using (var transaction = session.BeginTransaction())
                {
                    session.Update(entity);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Runs the given SQL text as is and ignores the row count ExecuteUpdate returns.
        /// </summary>
        public void Remove(string sql)
        {
            using (var session = NHibernateHelper.OpenSession())
            {
              using (var transaction = session.BeginTransaction())
              {
                session.CreateSQLQuery(sql).ExecuteUpdate();
                transaction.Commit();
              }
            }
        }

        public IQueryable<T> GetEntities()
        {
            var session = NHibernateHelper.OpenSession();
            return session.Query<T>(); 
        }

        public ISession GetSession()
        {
            return NHibernateHelper.OpenSession();
        }
    }
}
