using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;

namespace SyneLin
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);

           
        }
        /// <summary>
        /// Runs for every request; the wildcard origin header is added before the OPTIONS check so
        /// both preflight and normal replies carry it.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // Check for the OPTIONS verb
            // Respond with the right headers

            // Set up permissions for CORS
            // Allow from anywhere
            HttpContext.Current.Response.AddHeader("Access-Control-Allow-Origin", "*");

            if (HttpContext.Current.Request.HttpMethod == "OPTIONS")
            {
                // These headers are handling the "pre-flight" OPTIONS call sent by the browser
                HttpContext.Current.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST");
                HttpContext.Current.Response.AddHeader("Access-Control-Allow-Headers", "*");
                // 1728000 seconds is 20 days of preflight caching.
                HttpContext.Current.Response.AddHeader("Access-Control-Max-Age", "1728000");
                // Ending here stops preflight requests before routing and authorization filters.
                HttpContext.Current.Response.End();
            }
        }
    }
}
