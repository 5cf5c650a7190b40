/*
 * Contract for the data source behind the graphs: a counts series per tag, query results, the
 * overall span of stored statistics, and all known tags.
 */
using System;
using System.Collections.Generic;


namespace StatisticsGraphicsBusiness
{
    public interface IDataAccess
    {
        CountsSequence GetGraphData(string tag, bool isIn, DateTime startDate, DateTime finishDate, StepVariants stepv);

        QueryParametersOutput GetQueryData(string tag, QueryParametersInput q);

        bool GetTimeRangeOfStatistics(ref DateTime start, ref DateTime finish);

        List<string> GetAllTags();

    }
}
