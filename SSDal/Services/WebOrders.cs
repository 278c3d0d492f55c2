using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet GenerateOrder(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string Getfilters(string environment) => throw new NotImplementedException();
        public DataTable GetShippingDetails(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetBannerDisplay(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable SOLSANIXReviewDetails(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataSet SOLSANIXGetReviewDetailsByID(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetFBOInvPrint(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable getFBODetails(string environment, EncParam encInfo) => throw new NotImplementedException();
        public string UpdateFBODetails(string environment, EncParam encInfo) => throw new NotImplementedException();
    }
}
