using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        public DataSet MOBPancheck(string environment, MOBPancheck obj) => throw new NotImplementedException();
    }
}
