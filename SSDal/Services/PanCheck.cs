using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>A PAN already registered to a member is refused; otherwise "Success" with the registration form's lists:
        /// dispatch options, security questions, nationalities, other nationalities.</summary>
        public DataSet MOBPancheck(string environment, MOBPancheck obj) =>
            Db.DataSet(environment,
                @"SELECT IF(@pan <> '' AND EXISTS (SELECT 1 FROM Members WHERE PANNo = @pan), 'PAN No. already registered', 'Success') AS result;
                  SELECT Did, Name FROM FboDispatchModes ORDER BY Did;
                  SELECT SQId, Question FROM FboSecuQuestions ORDER BY SQId;
                  SELECT Code, Name FROM Nationalities ORDER BY Name;
                  SELECT NOId, Name FROM NationalityOthers ORDER BY NOId;",
                "@pan", (obj.PANNo ?? "").Trim());
    }
}
