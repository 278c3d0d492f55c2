using System;
using System.Net.Http;

namespace SyneLin.Tests
{
    /// <summary>The running service, at SERVICE_URL (default http://127.0.0.1:8080/).</summary>
    public static class Api
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SERVICE_URL") ?? "http://127.0.0.1:8080/";
        public static readonly HttpClient Client = new HttpClient();

        public static string Url(string path) => BaseUrl + path;
    }
}
