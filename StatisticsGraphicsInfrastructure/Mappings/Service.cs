/*
 * Entity holding the last load time, which starts at 1753-01-02 on a new instance.
 */
using System;

namespace StatisticsGraphicsInfrastructure.Mappings
{
  public class Service
  {
    public virtual int ID { get; set; }
    public virtual DateTime LastLoadTime { get; set; }

    public Service()
    {
      LastLoadTime = new DateTime(1753, 1, 2);
    }

  }

}
