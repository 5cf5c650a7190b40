using System;
using StatisticsGraphicsBusiness;

namespace StatisticsGraphics
{
    // Compiling placeholders only, so that 012 builds: the query window's missing members belong to
    // issue 10 (QueryForm, TimeInterval, ChangeInterval), which replaces this file.
    public enum TimeType { year, month, day, dow, hour, height }

    public partial class QueryForm
    {
        private void DecorateGUI() { throw new NotImplementedException(); }
        private void SaveParameters(QueryParameters q) { throw new NotImplementedException(); }
        private void LoadParameters(QueryParameters q) { throw new NotImplementedException(); }
        private string[] GetReducedLabels(QueryParameters q) { throw new NotImplementedException(); }
        private string[] GetAllLabels(QueryParameters q) { throw new NotImplementedException(); }
        private int GetCount(QueryParameters q) { throw new NotImplementedException(); }
        private void FillResultsAndSecondResults(QueryParameters q, int outputIndex, double[] results, double[] secondResults) { throw new NotImplementedException(); }
        private string GetQueryLegend(QueryParameters q, string separator) { throw new NotImplementedException(); }
        private void timeIntervalButton_Click(object sender, EventArgs e) { throw new NotImplementedException(); }
        private void QueryForm_EnabledChanged(object sender, EventArgs e) { }
    }

    internal static class Module1
    {
        internal static bool bg;
        internal static bool bf;
    }
}
