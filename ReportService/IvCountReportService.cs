/*
 * Service contract shared by clients and ixnoRiaReportService: hourly passage reports, shop
 * heartbeats and renames, a shop list with derived availability, and simple echo operations.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ReportService
{
    [ServiceContract]
    public interface IvCountReportService
    {
        [OperationContract]
        string GetData(int value);

        [OperationContract]
        CompositeType GetDataUsingDataContract(CompositeType composite);

        [OperationContract]
        int ReportAboutPassages(SPassages pass);

        [OperationContract]
        string TestMetod(string s);

        /// <summary>
        /// One-way: the caller gets no reply, so failures while storing the heartbeat are not
        /// reported back to it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetShopStatus(SShop status);

        [OperationContract]
        void ChangeShopName(string oldName, string newName);

        [OperationContract]
        List<SShop> GetArrayOfShops();
    }
}
