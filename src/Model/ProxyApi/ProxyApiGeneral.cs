/*
 * Fetches the proxy list from the API and turns its JSON array into Proxy objects, whose public
 * fields Json.NET fills by matching names; a failed request or unreadable JSON gives null, not an
 * exception.
 */
using ElbeVex.Model.CommApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ElbeVex.Model.ProxyApi
{
    public class Proxy
    {
        public int id;
        public string serialId;
        public string dnsName;
        public string country;
        public int connectiontries;
    }

    public static class ProxyApiGeneral
    {
        /// <summary>The proxies the API offers, or null when it cannot be read.</summary>
        public static List<Proxy> GetProxies()
        {
            string response = ApiGlobal.Get(ApiGlobal.ApiProxiesUrl);
            // ApiGlobal.Get already yields null for a non-success status, a timeout or a network
            // error.
            if (response == null)
                return null;
            try
            {
                return JsonConvert.DeserializeObject<List<Proxy>>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
