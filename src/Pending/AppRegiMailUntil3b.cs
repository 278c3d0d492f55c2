// Temporary (issue 3a): stands in for CommonController.13.cs's SendMail_SOLSANIXAppRegi while .13 is not in the
// build; src/SyneLin.csproj compiles it only then. Delete once issue 3b is in main.
namespace SyneLin.Controllers
{
    public partial class CommonController
    {
        public static void SendMail_SOLSANIXAppRegi(SyneLin.Models.SMTPSettings objEmailSettings, SyneLin.Models.EmailData ObjEmailData, byte[] bytes) =>
            SendMail_SOLSANIX(objEmailSettings, ObjEmailData);
    }
}
