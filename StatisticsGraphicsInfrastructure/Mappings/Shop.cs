/*
 * Shop entity with a name, check and send times and its entrances; a new shop has both times at
 * 1753-01-02 and an empty, never null, entrance list.
 */
using System;
using System.Collections.Generic;

namespace StatisticsGraphicsInfrastructure.Mappings
{
    public class Shop
    {
        public virtual int ID { get; set; }
        public virtual string Name { get; set; }
        public virtual DateTime LastCheckTime { get; set; }
        public virtual DateTime LastSendTime { get; set; }
        public virtual IList<Entrance> Entrances { get; set; }

        public Shop()
        {
          LastCheckTime = new DateTime(1753, 1, 2);
          LastSendTime = new DateTime(1753, 1, 2);
          Entrances = new List<Entrance>();
        }
    }
}
