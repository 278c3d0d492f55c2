using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>The session token stored at login for this user, address and login kind; empty when none is active.</summary>
        public string GetSessionToken(string environment, string ipAddress, string userId, string loginAs) =>
            Convert.ToString(Db.Scalar(environment,
                "SELECT Token FROM UserSessions WHERE UserId = @userId AND IpAddress = @ip AND LoginAs = @loginAs AND IsActive = 1",
                "@userId", userId, "@ip", ipAddress, "@loginAs", loginAs));
    }

    public partial class ShoppingCartService
    {
    }

    public partial class StoresService
    {
    }
}
