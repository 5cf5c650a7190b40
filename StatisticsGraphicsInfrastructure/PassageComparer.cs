/*
 * Treats passages as equal when their Time values match, whatever their entrance or counts, and
 * hashes the Time alone.
 */
using System.Collections.Generic;
using StatisticsGraphicsInfrastructure.Mappings;

namespace StatisticsGraphicsInfrastructure
{
  public class PassageComparer: IEqualityComparer<Passage>
  {
    public bool Equals(Passage x, Passage y)
    {
      return x.Time == y.Time;
    }

    public int GetHashCode(Passage obj)
    {
      return obj.Time.GetHashCode();
    }
  }
}
