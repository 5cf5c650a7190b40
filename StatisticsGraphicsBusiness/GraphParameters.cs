/*
 * Bundles the choices for one graph: enter, exit or both, whether counts are summed, which tags,
 * and the time window. The defaults are the enter graph, summed, over the current month.
 */
using System.Collections.Generic;

namespace StatisticsGraphicsBusiness
{
    public enum GraphVariants
    {
        ENTER_GRAPH,
        EXIT_GRAPH,
        ENTER_EXIT_GRAPH
    }

    public class GraphParameters
    {
        public GraphVariants m_graphv;
        public bool m_isSum;
        public List<string> m_tags;
        public PeriodOfInterest m_periodOfInterest;

        public GraphParameters()
        {
            m_graphv = GraphVariants.ENTER_GRAPH;
            m_isSum = true;
            m_tags = new List<string>();
            m_periodOfInterest = new PeriodOfInterest();
        }
    }
}
