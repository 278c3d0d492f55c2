/*
 * Carries the three values JwtTokenGenerator puts into a token payload: user ID, login kind and IP
 * address.
 */
using System.Web;

namespace SyneLin.Models
{
    public class UserInfo
    {
        public string UserId { get; set; }
        public string LoginAs { get; set; }
        public string IpAddress { get; set; }
    }
}
