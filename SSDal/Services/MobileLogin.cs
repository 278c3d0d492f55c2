using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet MobCustLogin(string environment, MobCustLoginIn obj, string token) => throw new NotImplementedException();
        public DataSet MobLaunchData(string environment, MobLaunchDataIn obj) => throw new NotImplementedException();
        public DataSet MOBRegInput(string environment, MOBRegInputIn obj) => throw new NotImplementedException();
    }
}
