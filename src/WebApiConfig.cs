using System.Net.Http.Formatting;
using System.Web.Http;
using Newtonsoft.Json;

namespace SyneLin
{
    // Static class that handles the registration of web api
    // settings at application start.
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
           
            // Attribute routes are mapped before convention routes so they take precedence.
            config.MapHttpAttributeRoutes();

           
            // Registered first, so a second path segment after the controller is read as an
            // action, not an id.
            config.Routes.MapHttpRoute(
                name: "ActionApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

           
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            //enable preserve reference handling setting otherwise throws Json circular reference serialization error
            JsonMediaTypeFormatter formatter = config.Formatters.JsonFormatter;
            formatter.SerializerSettings.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
            // Removing the XML formatter makes JSON the only response format.
            config.Formatters.Remove(config.Formatters.XmlFormatter);
        }

    }
}
