using System.Web;

namespace SyneLin.Models
{
    /// <summary>
    /// Data for one mail; To, CC and BCC each hold comma-separated addresses.
    /// </summary>
    public class EmailData
    {
        /// <summary>
        /// To email Ids (comma separated)
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Comma separated Cc eml ids
        /// </summary>
        public string CC { get; set; }

        /// <summary>
        /// Comma separated BCc eml ids
        /// </summary>
        public string BCC { get; set; }

        public string Subject { get; set; }

        public string MailBody { get; set; }
    }
}
