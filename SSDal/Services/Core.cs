using System;
using System.Data;
using System.Security.Cryptography;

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

namespace SSDal
{
    /// <summary>Login sessions: the token given at login is stored per user, address (a device id for the app) and login kind.</summary>
    public static class Sessions
    {
        public static void Store(string environment, string userId, string ipAddress, string loginAs, string token) =>
            Db.Execute(environment,
                "REPLACE INTO UserSessions (UserId, IpAddress, LoginAs, Token, IsActive) VALUES (@userId, @ip, @loginAs, @token, 1)",
                "@userId", userId, "@ip", ipAddress, "@loginAs", loginAs, "@token", token);

        /// <summary>The calling client's address, as the controllers put it into the token.</summary>
        public static string ClientAddress()
        {
            var request = System.Web.HttpContext.Current?.Request;
            if (request == null) return "";
            string address = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            return string.IsNullOrEmpty(address) ? request.ServerVariables["REMOTE_ADDR"] : address;
        }
    }
}

namespace SSDal
{
    /// <summary>One-time passwords, by user and purpose.</summary>
    public static class Otps
    {
        /// <summary>A random six-digit OTP for the user and purpose, valid for the given minutes; it replaces any unused one.</summary>
        public static string New(string environment, string userId, string purpose, int minutes = 10)
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            string otp = (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString("D6");
            Db.Execute(environment,
                @"UPDATE Otps SET Used = 1 WHERE UserId = @user AND Purpose = @purpose AND Used = 0;
                  INSERT INTO Otps (UserId, Purpose, Otp, ExpiresOn) VALUES (@user, @purpose, @otp, NOW() + INTERVAL @minutes MINUTE)",
                "@user", userId ?? "", "@purpose", purpose, "@otp", otp, "@minutes", minutes);
            return otp;
        }
    }
}

namespace SSDal
{
    /// <summary>SMS through the bulk-SMS gateway at the SmsGatewayURL setting, with the request CommonController.SmsThroughGateWay makes.</summary>
    public static class SmsGateway
    {
        /// <summary>Sends one message; answers the gateway's reply ("1701|..." when it took the message), "" when it could not be reached.</summary>
        public static string Send(string mobile, string message, string templateId = "", int smsType = 0, string senderId = "")
        {
            string url = System.Configuration.ConfigurationManager.AppSettings["SmsGatewayURL"] + "/bulksms/bulksms";
            string data = "username=<SMS_GATEWAY_USERNAME>&password=<SMS_GATEWAY_PASSWORD>&type=" + smsType + "&dlr=1&destination=" +
                Uri.EscapeDataString(mobile ?? "") + "&message=" + Uri.EscapeDataString(message ?? "") + "&source=" +
                Uri.EscapeDataString(string.IsNullOrEmpty(senderId) ? "SENDID" : senderId) + "&tempid=" + Uri.EscapeDataString(templateId ?? "");
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return client.UploadString(url, data);
                }
            }
            catch (System.Net.WebException)
            {
                return "";
            }
        }
    }
}
