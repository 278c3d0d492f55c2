// Stand-in for the outside servers the service calls (payment gateways, SMS gateway, PAN check, e-mail
// check, shipping), on one address of this machine (default 127.0.0.1:8091). Each service is a class in
// this folder with a static Map(Routes) that adds its paths; every answer is computed from the request
// and what this program holds. POST /_test/paid {"orderId": ...} marks an order paid at the gateways
// (only a test calls it); GET /_test/log lists the requests received.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace OutsideServices
{
    public class Request
    {
        public string Method, Path, Body, ContentType;
        public System.Collections.Specialized.NameValueCollection Query, Headers;
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public string Body = "";
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public static Response Json(object value) => new Response { Body = JsonConvert.SerializeObject(value) };
        public static Response Text(string text, string type = "text/plain") => new Response { Body = text, ContentType = type };
    }

    public class Routes : Dictionary<string, Func<Request, Response>> { }

    public static class State
    {
        /// <summary>Order ids a test has marked paid.</summary>
        public static readonly ConcurrentDictionary<string, bool> Paid = new ConcurrentDictionary<string, bool>();
        /// <summary>Every request received: "METHOD path body".</summary>
        public static readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1:8091";
            var routes = new Routes
            {
                ["POST /_test/paid"] = r => { State.Paid[(string)Newtonsoft.Json.Linq.JObject.Parse(r.Body)["orderId"]] = true; return Response.Json(new { ok = true }); },
                ["GET /_test/log"] = r => Response.Json(State.Log.ToArray()),
            };
            foreach (var map in Assembly.GetExecutingAssembly().GetTypes()
                         .Select(t => t.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(Routes) }, null))
                         .Where(m => m != null))
                map.Invoke(null, new object[] { routes });

            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + address + "/");
            listener.Start();
            Console.WriteLine("Outside services stand-in on http://" + address + "/");
            while (true)
            {
                var context = listener.GetContext();
                try { Handle(context, routes); }
                catch (Exception e) { Console.WriteLine(e); }
            }
        }

        static void Handle(HttpListenerContext context, Routes routes)
        {
            var http = context.Request;
            var request = new Request
            {
                Method = http.HttpMethod, Path = http.Url.AbsolutePath, Query = http.QueryString, Headers = http.Headers,
                ContentType = http.ContentType ?? "",
                Body = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd()
            };
            State.Log.Enqueue(request.Method + " " + request.Path + " " + request.Body);
            Response response;
            try
            {
                response = routes.TryGetValue(request.Method + " " + request.Path, out var handler)
                    ? handler(request)
                    : new Response { Status = 404, Body = "{\"error\":\"no such path\"}" };
            }
            catch (Exception e)
            {
                response = new Response { Status = 400, Body = JsonConvert.SerializeObject(new { error = e.Message }) };
            }
            var bytes = Encoding.UTF8.GetBytes(response.Body ?? "");
            context.Response.StatusCode = response.Status;
            context.Response.ContentType = response.ContentType;
            foreach (var header in response.Headers) context.Response.Headers[header.Key] = header.Value;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
