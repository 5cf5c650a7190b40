using Blowfish.Encryption;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructureSettings;
using Logger;
using PeopleCounterFunctions;
using PopEngine;


namespace StatisticsGraphics
{
    public class DataAccessFactory
    {

        /// <summary>
        /// The field is static, so all callers share one IDataAccess; it starts null.
        /// </summary>
        private static IDataAccess dbAccess = null;

    }


}
