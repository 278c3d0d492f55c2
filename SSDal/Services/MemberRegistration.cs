using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet MobDashboard(string environment, MobDashboardIn obj) => throw new NotImplementedException();
        public DataSet MobInsUpdFBO(string environment, MobInsUpdFBOIn obj) => throw new NotImplementedException();
        public DataSet MobInsUpdFBOJson(string environment, MobInsUpdFBOIn obj) => throw new NotImplementedException();
        public DataTable GetNCPInvCC(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable InvoicePrintOrder(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetPincodes(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetPostalCodes(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable ShippingAddress(string environment, EncParam encInfo) => throw new NotImplementedException();
        public Result_Output EmailSubscription(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataSet MobGetShippingDetails(string environment, MobGetShippingDetailsIn obj) => throw new NotImplementedException();
        public DataTable InsofferMissinginsert(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable NoticeBoardMessagesSelect(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable PAYMENTSELECT(string environment) => throw new NotImplementedException();
    }
}
