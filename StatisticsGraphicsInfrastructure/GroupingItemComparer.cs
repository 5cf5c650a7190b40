/*
 * Compares GroupingItem values by Key alone, so items for the same date are equal whatever their
 * totals.
 */
using System.Collections.Generic;

namespace StatisticsGraphicsInfrastructure
{
  class GroupingItemComparer : IEqualityComparer<GroupingItem>
  {
    public bool Equals(GroupingItem x, GroupingItem y)
    {
      return x.Key == y.Key;
    }

    public int GetHashCode(GroupingItem obj)
    {
      return obj.Key.GetHashCode();
    }
  }

}
