/*
 * Entrance entity: one channel of a shop, with a name and the passages counted through it.
 */
using System.Collections.Generic;

namespace StatisticsGraphicsInfrastructure.Mappings
{
    public class Entrance
    {
        public virtual int ID { get; set; }
        public virtual int Channel { get; set; }
        public virtual string Name { get; set; }
        public virtual Shop Shop { get; set; }
        public virtual ISet<Passage> Passages { get; set; }
    
        public Entrance()
        {
              // Starts with an empty set, so a new entrance never holds a null Passages.
              Passages = new HashSet<Passage>();
        }
    }
}
