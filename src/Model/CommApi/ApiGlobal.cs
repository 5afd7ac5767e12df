using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ElbeVex.Model.CommApi
{
    /// <summary>
    /// The web API: its addresses and plain requests. The base address comes from the environment
    /// variable ELBEVEX_API, else http://localhost:5080/.
    /// </summary>
    public static class ApiGlobal
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("ELBEVEX_API");
                return string.IsNullOrWhiteSpace(url) ? "http://localhost:5080/" : url.TrimEnd('/') + "/";
            }
        }

        public static string ApiLoginUrl { get { return BaseUrl + "api/login"; } }
        public static string ApiRegisterUrl { get { return BaseUrl + "api/register"; } }
        /// <summary>The user id is appended.</summary>
        public static string ApiTrafficUrl { get { return BaseUrl + "api/traffic/"; } }
        public static string ApiPromoUrl { get { return BaseUrl + "api/promo"; } }
        public static string ApiProxiesUrl { get { return BaseUrl + "api/proxies"; } }
        public static string BuyNewQuotaUrl { get { return BaseUrl + "buy"; } }

        /// <summary>The response text, or null when the request fails or is not answered with success.</summary>
        public static string Get(string url)
        {
            return Send(() => client.GetAsync(url));
        }

        /// <summary>Posts the JSON text; the response text, or null on any failure.</summary>
        public static string Post(string url, string json)
        {
            return Send(() => client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")));
        }

        private static string Send(Func<Task<HttpResponseMessage>> request)
        {
            try
            {
                using (var response = request().GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return null;
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
