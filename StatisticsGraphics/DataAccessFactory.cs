using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructureSettings;
using PeopleCounterFunctions;
using StatisticsGraphicsInfrastructure;
using System;
using System.Collections;


namespace StatisticsGraphics
{
    public class DataAccessFactory
    {

        /// <summary>
        /// The field is static, so all callers share one IDataAccess; it starts null.
        /// </summary>
        private static IDataAccess dbAccess = null;

        /// <summary>
        /// The report cache Form1 built or found up to date; null when there is none.
        /// </summary>
        private static ArrayList cacheFiles = null;

        /// <summary>
        /// Form1 hands over its cache after each check or rebuild, and null when the folder
        /// changes; the next Create() for the Cache source reads a new StatsAccess over it.
        /// </summary>
        public static void SetCacheFiles(ArrayList files)
        {
            cacheFiles = files;
            if (dbAccess is StatsAccess)
            {
                ((StatsAccess)dbAccess).Dispose();
                dbAccess = null;
            }
        }

        /// <summary>
        /// The shared IDataAccess of the source chosen in the graphics settings: DBAccess for DB,
        /// the report cache for Cache. Choosing the other source gives a new one of the other kind.
        /// Throws when that source is turned off in the data access settings.
        /// </summary>
        public static IDataAccess Create()
        {
            DataAccessSettings settings = DataAccessSettings.Deserialize();
            FilePermissions.FixDataAccessSettingsPermissions();
            bool isDB = OfficeSettings.Create().DataAccess == OfficeSettings.DataAccessType.DB;

            if (dbAccess == null || (dbAccess is DBAccess) != isDB)
            {
                if (!(isDB ? settings.IsDBEnabled : settings.IsCacheEnabled))
                    throw new ApplicationException(ResourcesDepository.GetString("ChooseValidDataSource"));
                if (isDB)
                    dbAccess = new DBAccess();
                else
                    dbAccess = new StatsAccess(cacheFiles);
            }
            return dbAccess;
        }

    }


}
