/*
 * Web API exception filter that turns an exception thrown by an action into a plain-text response.
 * The exception's exact runtime type selects a status code and message, and that message becomes
 * both the UTF-8 body and the reason phrase.
 */
using System;
using System.Net.Http;
using System.Web.Http.Filters;
using System.Net;
using System.Text;

namespace SyneLin.Models
{
    public class CustomExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            string description = string.Empty;

            // Types are compared for equality, so a subclass such as UriFormatException does not
            // match FormatException and falls to the final branch.
            var exceptionType = actionExecutedContext.Exception.GetType();
            if (exceptionType == typeof(UnauthorizedAccessException))
            {
                description = "Access to the Web API is not authorized.";
                status = HttpStatusCode.Unauthorized;
            }
            else if (exceptionType == typeof(DivideByZeroException))
            {
                description = "An error occurred while processing the request.";
                status = HttpStatusCode.InternalServerError;                
            }
            else if (exceptionType == typeof(NotImplementedException))
            {
                // NotImplementedException maps to 501 and UnauthorizedAccessException to 401;
                // every other type gets 500.
                description = "This method is not implemented";
                status = HttpStatusCode.NotImplemented;
            }
            else if (exceptionType == typeof(System.Data.SqlClient.SqlException))
            {
                description = "An error occurred while processing the request.";
                status = HttpStatusCode.InternalServerError;
            }
            else if (exceptionType == typeof(FormatException))
            {
                description = "An error occurred while processing the request.";
                status = HttpStatusCode.InternalServerError;
            }
            else if (exceptionType == typeof(ArgumentOutOfRangeException))
            {
                description = "Index was out of range. Must be non-negative and less than the size of the collection";
                status = HttpStatusCode.InternalServerError;
            }
            else
            {           
                description = "An error occurred while processing the request.";
                status = HttpStatusCode.InternalServerError;
            }

            // The new response replaces whatever the pipeline would send, so the client sees only
            // the chosen description, not exception details.
            actionExecutedContext.Response = new HttpResponseMessage()
            {
                Content = new StringContent(description, Encoding.UTF8, "text/plain"),
                StatusCode = status
            };

            // Line breaks are turned into spaces so the message fits the single-line status reason
            // phrase.
            actionExecutedContext.Response.ReasonPhrase = description.Replace("\n", " ").Replace("\r", " ").Replace("\n\r", " ");
            actionExecutedContext.Response.StatusCode = status;
            base.OnException(actionExecutedContext);
        }
    }
}
