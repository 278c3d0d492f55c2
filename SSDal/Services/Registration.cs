using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet MOBRegistationOTP(string environment, MOBRegistationOTPInput input) => throw new NotImplementedException();
        public DataSet MOBRegistationOTPEmail(string environment, MOBRegistationOTPInput input) => throw new NotImplementedException();
        public DataTable MOBRegCheckInputs(string environment, MOBRegCheckInputs input) => throw new NotImplementedException();
        public DataTable CheckAvailStock(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable MobCheckAvailStock(string environment, MobCheckAvailStock input) => throw new NotImplementedException();
        public DataTable GenerateOrderTemp(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable BlockAvailStock(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable MobBlockAvailStock(string environment, MobCheckAvailStock input) => throw new NotImplementedException();
        public DataTable BlockAvailStockTemp(string environment, EncParam encInfo) => throw new NotImplementedException();
        public DataTable GetAddressProof(string environment, GetAddressProofinput input) => throw new NotImplementedException();
        public DataTable GetMobFBOKYC(string environment, GetMobFBOKYCIN input) => throw new NotImplementedException();
        public DataTable Getstatecitypostal(string environment, GetstatecitypostalIn input) => throw new NotImplementedException();
        public DataSet MOBGetAddressAgeProof(string environment, MOBGetAddressAgeProof input) => throw new NotImplementedException();
        public DataTable MObAleoStrPolicie(string environment) => throw new NotImplementedException();
        public DataTable MobSecuAnswer(string environment, MobSecuAnswer input) => throw new NotImplementedException();
        public DataTable MobUpdateProfilePic(string environment, MobProfilePic input) => throw new NotImplementedException();
        public DataTable MobCustLogout(string environment, MobCustLogoutIn input) => throw new NotImplementedException();
    }
}
