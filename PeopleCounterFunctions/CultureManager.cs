using System.Globalization;
using System.Threading;

namespace PeopleCounterFunctions
{
    public static class CultureManager
    {
        /// <summary>
        /// The language of the product's resources.
        /// </summary>
        private static readonly CultureInfo productCulture = CultureInfo.GetCultureInfo("en-US");

        public static void SetCurrentThreadCulture(Thread thread)
        {
            thread.CurrentCulture = productCulture;
            thread.CurrentUICulture = productCulture;
        }

        /// <summary>
        /// The settings XML writes numbers with a decimal comma, e.g. "124,8769".
        /// </summary>
        public static CultureInfo GetCultureOfXml()
        {
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = " ";
            return culture;
        }
    }
}
