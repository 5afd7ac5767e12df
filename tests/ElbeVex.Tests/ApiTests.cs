/*
 * Tests the client's API calls (ApiGlobal.Get and Post, the response types,
 * ProxyApiGeneral.GetProxies) against an ApiServer.Server running on a loopback port. xUnit
 * creates the fixture once for the class and disposes it afterwards, so every test talks to the
 * same server and shares its users, quotas and promo codes. For that reason each test signs up
 * under its own user name. ApiGlobal finds the server through the ELBEVEX_API environment
 * variable, which the test constructor sets before each test.
 */
using ElbeVex.Model.CommApi;
using ElbeVex.Model.CommApi.ApiErrorCodes;
using ElbeVex.Model.CommApi.ApiPromoResponseJsonTypes;
using ElbeVex.Model.ProxyApi;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ElbeVex.Tests
{
    /// <summary>Starts the API stand-in once, on a free loopback port.</summary>
    public class ApiServerFixture : IDisposable
    {
        public readonly ApiServer.Server Server;
        public readonly string BaseUrl;

        public ApiServerFixture()
        {
            // The port is chosen before the server is built, so BaseUrl and the server both use
            // the same number.
            int port = FreePort();
            BaseUrl = "http://localhost:" + port + "/";
            Server = new ApiServer.Server(port);
            Server.Start();
        }

        public static int FreePort()
        {
            // Port 0 makes the operating system pick an unused port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so the port is free again for whoever binds it next.
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// The client's API layer (ApiGlobal and the first commit's request and response types) against
    /// the API stand-in. One class, so the tests that set ELBEVEX_API run one after another.
    /// </summary>
    public class ApiTests : IClassFixture<ApiServerFixture>
    {
        private readonly ApiServerFixture api;

        public ApiTests(ApiServerFixture api)
        {
            this.api = api;
            // xUnit builds a new ApiTests instance for each test. Resetting the variable here
            // means the unreachable URL set in UnreachableApiGivesNull does not carry over into
            // later tests.
            Environment.SetEnvironmentVariable("ELBEVEX_API", api.BaseUrl);
        }

        /// <summary>
        /// Serializes the request with ApiGlobal.ToJson, posts it and deserializes the reply body
        /// into T.
        /// </summary>
        private static T Post<T>(string url, object request)
        {
            return JsonConvert.DeserializeObject<T>(ApiGlobal.Post(url, ApiGlobal.ToJson(request)));
        }

        private static string SignUp(string name, string password)
        {
            var response = Post<ApiRegisterResponse>(ApiGlobal.ApiRegisterUrl, new ApiRegisterRequest { username = name, password = password, email = name + "@example.com" });
            Assert.Equal(ApiCode.Success, response.Meta.ApiCode);
            return response.Data.UserId;
        }

        [Fact]
        public void SignUpThenSignInGivesTheSameUser()
        {
            string userId = SignUp("anna", "secret");

            var login = Post<ApiLoginResponse>(ApiGlobal.ApiLoginUrl, new ApiLoginRequest { username = "anna", password = "secret" });

            Assert.Equal(ApiCode.Success, login.Meta.ApiCode);
            Assert.Equal(userId, login.Data.UserId);
            Assert.Equal("anna@example.com", login.Data.CustomerEmail);
        }

        [Fact]
        public void SignInAndSignUpAreRefusedWithTheServersError()
        {
            SignUp("bert", "right");

            var wrong = Post<ApiLoginResponse>(ApiGlobal.ApiLoginUrl, new ApiLoginRequest { username = "bert", password = "wrong" });
            // Registers the same user name a second time, which the server must reject with
            // UserExists.
            var twice = Post<ApiRegisterResponse>(ApiGlobal.ApiRegisterUrl, new ApiRegisterRequest { username = "bert", password = "other" });

            Assert.Equal(ApiCode.WrongCredentials, wrong.Meta.ApiCode);
            Assert.False(string.IsNullOrEmpty(wrong.Meta.Error));
            Assert.Null(wrong.Data);
            Assert.Equal(ApiCode.UserExists, twice.Meta.ApiCode);
        }

        [Fact]
        public void TrafficFiguresReachTheTrafficResponse()
        {
            string userId = SignUp("carl", "pw");
            // 5L << 30 is 5 × 2^30 = 5368709120 and 1L << 30 is 1073741824, given as total and
            // used quota.
            api.Server.AddQuota(userId, 5L << 30, 1L << 30);

            var traffic = JsonConvert.DeserializeObject<ApiTrafficResponse>(ApiGlobal.Get(ApiGlobal.ApiTrafficUrl + userId));

            Assert.Equal(5L << 30, traffic.Data.TotalTrafficOuota);
            Assert.Equal(1L << 30, traffic.Data.UsedTrafficOuota);
            // Meta.ApiCode is compared as an int here, so the enum is cast.
            Assert.Equal((int)ApiCode.Success, traffic.Meta.ApiCode);
        }

        [Fact]
        public void PromoCodeIsAcceptedOnceThenRefused()
        {
            string userId = SignUp("dora", "pw");
            api.Server.AddPromoCode("WELCOME", 1L << 30);
            var request = new ApiPromoRequest { userid = userId, promocode = "WELCOME" };

            var first = Post<ApiPromoResponse>(ApiGlobal.ApiPromoUrl, request);
            var second = Post<ApiPromoResponse>(ApiGlobal.ApiPromoUrl, request);
            var traffic = JsonConvert.DeserializeObject<ApiTrafficResponse>(ApiGlobal.Get(ApiGlobal.ApiTrafficUrl + userId));

            Assert.Equal(ApiCode.Success, first.Meta.ApiCode);
            Assert.Equal(ApiCode.InvalidPromoCode, second.Meta.ApiCode);
            // "dora" gets no quota except through the promo code. A total of exactly 2^30
            // therefore shows the code was credited once and the refused second attempt added
            // nothing.
            Assert.Equal(1L << 30, traffic.Data.TotalTrafficOuota);
        }

        [Fact]
        public void ProxyListIsReadFromTheApi()
        {
            var proxies = ProxyApiGeneral.GetProxies();

            // Three entries are expected; the asserted values come from the server's proxy list.
            Assert.Equal(3, proxies.Count);
            Assert.Equal("de1.proxy.elbevex.test", proxies[0].dnsName);
            Assert.Equal("de", proxies[0].country);
            Assert.Equal("de-001", proxies[0].serialId);
            Assert.Equal(1, proxies[0].id);
        }

        [Fact]
        public void UnreachableApiGivesNull()
        {
            // FreePort returns a port that nothing is listening on, so every request fails to
            // connect. Each call is expected to return null rather than throw.
            Environment.SetEnvironmentVariable("ELBEVEX_API", "http://localhost:" + ApiServerFixture.FreePort() + "/");

            Assert.Null(ApiGlobal.Get(ApiGlobal.ApiTrafficUrl + "someone"));
            Assert.Null(ApiGlobal.Post(ApiGlobal.ApiLoginUrl, "{}"));
            Assert.Null(ProxyApiGeneral.GetProxies());
        }
    }
}
