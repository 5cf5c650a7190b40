/*
 * Availability values that GetArrayOfShops derives from heartbeat age.
 */
using System.Runtime.Serialization;

namespace ReportService
{
    [DataContract]
    public enum ShopStatus
    {
        [EnumMember]
        Avalible,
        [EnumMember]
        NotAvalible
    }
}
