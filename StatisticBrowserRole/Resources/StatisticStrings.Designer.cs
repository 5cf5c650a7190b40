namespace ViewRes
{
    /// <summary>
    /// The texts of the statistics pages and the export (Resources/StatisticStrings.resx).
    /// </summary>
    public class StatisticStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ViewRes.StatisticStrings", typeof(StatisticStrings).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string All
        {
            get { return ResourceManager.GetString("All", Culture); }
        }

        public static string Date
        {
            get { return ResourceManager.GetString("Date", Culture); }
        }

        public static string Entrance
        {
            get { return ResourceManager.GetString("Entrance", Culture); }
        }

        public static string Incoming
        {
            get { return ResourceManager.GetString("Incoming", Culture); }
        }

        public static string Outcoming
        {
            get { return ResourceManager.GetString("Outcoming", Culture); }
        }
    }
}
