/*
 * Data contract for a shop's name and availability, returned by GetArrayOfShops and sent as a
 * heartbeat to SetShopStatus.
 */
using System.Runtime.Serialization;

namespace ReportService
{
    [DataContract]
    public class SShop
    {
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Filled in by GetArrayOfShops; SetShopStatus does not read it.
        /// </summary>
        [DataMember]
        public ShopStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        private string name;
        private ShopStatus status;

    }
}
