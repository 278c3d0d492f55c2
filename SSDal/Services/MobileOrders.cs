using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet MobGenerateOrder(string environment, MobGenerateOrderIn obj) => throw new NotImplementedException();
        public DataTable InsertWalletRefunds(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable MobInsertWalletRefunds(string environment, FBOWalletRefunds obj) => throw new NotImplementedException();
        public DataTable MobFboWalletDetails(string environment, MobSOLSANIXWalletDeskTopInput obj) => throw new NotImplementedException();
        public ResponseWallet AddingAmountInWallet(string environment, string action, FBOPaymentList obj) => throw new NotImplementedException();
        public DataTable GetWalletReceiptDetailsBasedOnWalletId(string environment, string receiptType, string walletId) => throw new NotImplementedException();
        public DataSet GenerateWalletOTP(string environment, MobCustLoginIn obj) => throw new NotImplementedException();
        public DataTable MobGetFeatureList(string environment, string action, MobCustLoginResult obj) => throw new NotImplementedException();
        public DataTable GetBranchSettings(string environment) => throw new NotImplementedException();
        public DataTable GetPaymentGateways(string environment) => throw new NotImplementedException();
    }

    public partial class ShoppingCartService
    {
        public int SendWalletSMS(string environment, string mobileNo, string message, int smsType, string senderId,
            string templateId, string param7, string param8, string fboNo) => throw new NotImplementedException();
    }
}
