/*
 * Holds SMTP connection settings as plain properties: MailConfig has only an empty constructor,
 * while SMTPSettings carries server, port as a string, credentials, sender, reply-to and an SSL
 * flag.
 */
using System.Net.Mail;

namespace SyneLin.Models
{
   public class MailConfig
    {

               public MailConfig()
        {
        }
    }
    public class SMTPSettings
    {
        public string Username { get; set; }
        public string password { get; set; }
        public string SMTPServer { get; set; }
        public string Port { get; set; }
        public string FromEmailAddress { get; set; }
        public bool EnableSSL { get; set; }
        public string ReplyTo { get; set; }
    }
}
