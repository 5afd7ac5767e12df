// Stand-in for the maker's web API: accounts, traffic quota, promo codes and the proxy list, in memory.
using ElbeVex.Model.CommApi.ApiErrorCodes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace ApiServer
{
    /// <summary>
    /// Billing stays unpaid: a new account has no quota, and a promo code is accepted only when
    /// AddPromoCode was called with it on this object.
    /// </summary>
    public class Server
    {
        private class Account
        {
            public string userId, username, password, email;
            public long totalTraffic, usedTraffic;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
        private readonly Dictionary<string, long> promoCodes = new Dictionary<string, long>();
        private readonly string proxiesFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "proxies.json");

        public Server(int port)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            new Server(port).Start();
            Console.WriteLine("API stand-in listening on http://localhost:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(listener.GetContext());
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>Makes a promo code valid once, worth the given bytes of traffic.</summary>
        public void AddPromoCode(string code, long bytes)
        {
            lock (byId)
                promoCodes[code] = bytes;
        }

        public void AddQuota(string userId, long totalBytes, long usedBytes)
        {
            lock (byId)
            {
                byId[userId].totalTraffic += totalBytes;
                byId[userId].usedTraffic += usedBytes;
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            JsonNode body = null;
            if (context.Request.HasEntityBody)
            {
                try
                {
                    body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                }
                catch (JsonException) { }
            }
            string answer;
            lock (byId)
            {
                if (path == "/api/register" && body != null)
                    answer = Register((string)body["username"], (string)body["password"], (string)body["email"]);
                else if (path == "/api/login" && body != null)
                    answer = Login((string)body["username"], (string)body["password"]);
                else if (path.StartsWith("/api/traffic/"))
                    answer = Traffic(path.Substring("/api/traffic/".Length));
                else if (path == "/api/promo" && body != null)
                    answer = Promo((string)body["userid"], (string)body["promocode"]);
                else if (path == "/api/proxies")
                    answer = File.ReadAllText(proxiesFile);
                else
                    answer = null;
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            byte[] data = Encoding.UTF8.GetBytes(answer ?? "");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static string Answer(ApiCode code, JsonObject data)
        {
            var meta = new JsonObject
            {
                ["status"] = code == ApiCode.Success ? "ok" : "error",
                ["error"] = code == ApiCode.Success ? null : code.ToString(),
                ["apiCode"] = (int)code
            };
            return new JsonObject { ["meta"] = meta, ["data"] = data }.ToJsonString();
        }

        private string Register(string username, string password, string email)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
                return Answer(ApiCode.InvalidRequest, null);
            if (byName.ContainsKey(username))
                return Answer(ApiCode.UserExists, null);
            var a = new Account { userId = Guid.NewGuid().ToString("N"), username = username, password = password, email = email };
            byName[username] = a;
            byId[a.userId] = a;
            return Answer(ApiCode.Success, new JsonObject { ["userId"] = a.userId });
        }

        private string Login(string username, string password)
        {
            if (username == null || !byName.TryGetValue(username, out var a) || a.password != password)
                return Answer(ApiCode.WrongCredentials, null);
            return Answer(ApiCode.Success, new JsonObject
            {
                ["userId"] = a.userId,
                ["username"] = a.username,
                ["customerEmail"] = a.email,
                ["totalTrafficQuota"] = a.totalTraffic,
                ["usedTrafficQuota"] = a.usedTraffic
            });
        }

        private string Traffic(string userId)
        {
            if (!byId.TryGetValue(userId, out var a))
                return Answer(ApiCode.UnknownUser, null);
            return Answer(ApiCode.Success, new JsonObject
            {
                ["totalTrafficOuota"] = a.totalTraffic,
                ["usedTrafficOuota"] = a.usedTraffic,
                ["userId"] = a.userId
            });
        }

        private string Promo(string userId, string code)
        {
            if (userId == null || !byId.TryGetValue(userId, out var a))
                return Answer(ApiCode.UnknownUser, null);
            if (code == null || !promoCodes.TryGetValue(code, out long bytes))
                return Answer(ApiCode.InvalidPromoCode, null);
            promoCodes.Remove(code);
            a.totalTraffic += bytes;
            return Answer(ApiCode.Success, new JsonObject { ["userId"] = a.userId });
        }
    }
}
