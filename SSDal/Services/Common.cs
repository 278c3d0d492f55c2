using System;
using System.Data;

namespace SSDal
{
    // DAL of CommonController.cs, .8.cs and .15.cs.
    public partial class CommonService
    {
        public DataTable CustLogin(string environment, EncParam encInfo, string token) => throw new NotImplementedException();
        public DataTable CustRegister(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable FBOLinkShare(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string GetProductList(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string GetBestSeller(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string GetProductsLite(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string GetProductDetails(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string GetRelatedProducts(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable MobGetProductListAll(string environment, MobGetProductListAll obj) => throw new NotImplementedException();
        public DataTable GetCommonDropDownsFilter(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetCountries(string environment, EncParam encInfo) => throw new NotImplementedException();

        public DataSet MobGetBulkApproval(string environment, MobGetBulkApproval_input obj) => throw new NotImplementedException();
        public DataSet MobGetFAILEDInvoices(string environment, GetFAILEDInvoices_input obj) => throw new NotImplementedException();
        public DataTable MobStoreName(string environment, MobStoreNameinput obj) => throw new NotImplementedException();
        public DataTable GetStoreFBODetails(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable MobGetRDOAddress(string environment, MobGetRDOAddress_input obj) => throw new NotImplementedException();
        public DataTable MobGetCommonDropDownsFilter(string environment, GetCommonDropDownsFilter_Input obj) => throw new NotImplementedException();
        public DataTable MobGetAleoStrPolicies(string environment, GetAleoStrPolicies_input obj) => throw new NotImplementedException();
        public DataTable CheckPGStatus(string environment, PGStatusReq obj) => throw new NotImplementedException();

        public string GetCourierStatusFromWebhooks(string environment, WebHooks webHooks, string inputJson) => throw new NotImplementedException();
        public DataTable GetSystemVersion(string environment) => throw new NotImplementedException();
        public string LogOut(string environment, string userId, string ipAddress, string loginAs, string token) => throw new NotImplementedException();
        public DataSet MOBGETRegistation(string environment, MobInsUpdFBOIn obj) => throw new NotImplementedException();
    }
}
