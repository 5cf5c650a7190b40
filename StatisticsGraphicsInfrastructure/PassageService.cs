/*
 * Looks up a passage by its exact time and entrance. Also declares the keyed totals that grouping
 * code produces: date keys with int sums, and int keys with double sums plus a comparer on the key
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StatisticsGraphicsInfrastructure.Mappings;

namespace StatisticsGraphicsInfrastructure
{
  public class PassageService
  {
    private Repository<Passage> repository;

    public PassageService(Repository<Passage> repository)
    {
      this.repository = repository;
    }

    #region Get passage for date and entrance
    public Passage GetPassageFor(DateTime time, Entrance entrance)
    {
        // Time must be equal, not just in the same hour or day; with several matches, the first
        // the query returns wins.
        return repository.GetEntities().Where(e=>e.Time==time).Where(e => e.Entrance.ID == entrance.ID).FirstOrDefault();
    }
    #endregion Get passage for date and entrance

  }

  internal class GroupingItem
  {
    public DateTime Key { get; set; }
    public int Incoming { get; set; }
    public int Outgoing { get; set; }
  }

  internal class QueryGroupingItem
  {
    public virtual int Key { get; set; }
    public virtual double Incoming { get; set; }
    public virtual double Outgoing { get; set; }

    public QueryGroupingItem() { }
    /// <summary>
    /// Starts both totals at zero for the given key.
    /// </summary>
    public QueryGroupingItem(int key)
    {
      Key = key;
      Incoming = 0;
      Outgoing = 0;
    }
  }

  internal class QueryGroupingItemComparer : IEqualityComparer<QueryGroupingItem>
  {
    public bool Equals(QueryGroupingItem x, QueryGroupingItem y)
    {
      return x.Key == y.Key;
    }

    public int GetHashCode(QueryGroupingItem obj)
    {
      return obj.Key.GetHashCode();
    }
  }
}
