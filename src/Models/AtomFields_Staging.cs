/*
 * Two parallel sets of fixed settings for a payment gateway, one for staging and one for live,
 * sharing the same member names so either can be read the same way. Most members return constant
 * strings; the two endpoint properties join a base address from app settings with a fixed path.
 */
using System.Web;

namespace SyneLin.Models
{
    public class AtomFields_Staging
    {
        #region <<< Atom Browser >>>

        public string RootURL => "https://staging.retail-portal.example/";


        public string login => "STAGING_LOGIN_PLACEHOLDER";

        public string password => "STAGING_PASSWORD_PLACEHOLDER";

        public string custacc => "STAGING_ACCOUNT_PLACEHOLDER";

        public string productid => "NSE";

        /// <summary>
        /// ru and Mobru differ only in their final path segment.
        /// </summary>
        public string ru => "https://staging.retail-portal.example/ShopApi/api/PaymentGateway/ReturnResponseAtom";

        public string Mobru => "https://staging.retail-portal.example/ShopApi/api/PaymentGateway/MobReturnResponseAtom";

        public string ReqHashKey => "STAGING_REQ_HASH_KEY_PLACEHOLDER";

        public string RespHashKey => "STAGING_RESP_HASH_KEY_PLACEHOLDER";

        /// <summary>
        /// Read from configuration on every access; a missing AtomStagingURL setting concatenates
        /// as an empty string, leaving only the path.
        /// </summary>
        public string ATOM_BASE_URL => System.Configuration.ConfigurationManager.AppSettings["AtomStagingURL"] + "/paynetz/epi/fts"; //epi/fts

        public string ATOM_STATUS_URL => System.Configuration.ConfigurationManager.AppSettings["AtomStagingURL"] + "/paynetz/vfts"; //vfts

        #endregion
    }

    /// <summary>
    /// Has the same member names as AtomFields_Staging, with its own values and endpoints built
    /// from the AtomLiveURL setting.
    /// </summary>
    public class AtomFields_Live
    {
        #region <<< Atom Browser >>>

        public string RootURL => "https://retail-portal.example/";


        public string login => "LIVE_LOGIN_PLACEHOLDER";

        public string password => "LIVE_PASSWORD_PLACEHOLDER";

        public string custacc => "LIVE_ACCOUNT_PLACEHOLDER";

        public string productid => "TRADING";

        public string ru => "https://retail-portal.example/ShopApi/api/PaymentGateway/ReturnResponseAtom";

        public string Mobru => "https://retail-portal.example/ShopApi/api/PaymentGateway/MobReturnResponseAtom";

        public string ReqHashKey => "LIVE_REQ_HASH_KEY_PLACEHOLDER";

        public string RespHashKey => "LIVE_RESP_HASH_KEY_PLACEHOLDER";

        public string ATOM_BASE_URL => System.Configuration.ConfigurationManager.AppSettings["AtomLiveURL"] + "/paynetz/epi/fts";

        public string ATOM_STATUS_URL => System.Configuration.ConfigurationManager.AppSettings["AtomLiveURL"] + "/paynetz/vfts";

        #endregion
    }
}
