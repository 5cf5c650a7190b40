using System.Collections.Generic;

namespace StatisticsGraphicsInfrastructure
{
  /// <summary>
  /// Treats two grouping items as equal when their period keys match, whatever their counts.
  /// </summary>
  class GroupingItemComparer : IEqualityComparer<GroupingItem>
  {
    public bool Equals(GroupingItem x, GroupingItem y)
    {
      if (x.Key == y.Key)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public int GetHashCode(GroupingItem obj)
    {
      return obj.Key.GetHashCode();
    }
  }

}
