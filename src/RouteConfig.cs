/*
 * Route registration hook that adds nothing to the collection it receives.
 */
using System.Web;
using System.Web.Routing;

namespace SyneLin
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
           
        }
    }
}
