/*
 * Defines the JSON shapes exchanged with the backend API. Request objects carry a device id, and
 * response envelopes pair a meta block (status, error, api code) with a data block. Newtonsoft
 * maps each property by the name in its JsonProperty attribute, so those strings, not the C#
 * names, must match what the server sends. Each endpoint has its own namespace of Meta and Data
 * types, though the promo response reuses the register types.
 */
using Newtonsoft.Json;
using PWResources;
using System;
using System.Runtime.Serialization;

namespace ElbeVex.Model.CommApi
{
    /// <summary>
    /// Request for a promo code. It inherits deviceId, so it also carries the current computer id.
    /// </summary>
    internal class ApiPromoRequest : GlobalApiClass
    {
        [DataMember]
        public string userid;

        public string promocode;
    }

    internal class GlobalApiClass
    {
        [DataMember]
        public string deviceId { get { return GeneralHelper.GetComputerId(); } set { } }
    }

    namespace ApiTrafficResponseJsonTypes
    {
        internal class Meta
        {
            /// <summary>
            /// The traffic Meta keeps apiCode as a plain int and error as an object. The other Meta
            /// types use the ApiErrorCodes.ApiCode enum and a string.
            /// </summary>
            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("error")]
            public object Error { get; set; }

            [JsonProperty("apiCode")]
            public int ApiCode { get; set; }
        }

        internal class Created
        {
            [JsonProperty("sec")]
            public int Sec { get; set; }

            [JsonProperty("usec")]
            public int Usec { get; set; }
        }

        internal class History
        {
            [JsonProperty("created")]
            public Created Created { get; set; }

            [JsonProperty("logMessage")]
            public string LogMessage { get; set; }

            [JsonProperty("additionalProperties")]
            public object AdditionalProperties { get; set; }
        }

        internal class Data
        {
            /// <summary>
            /// The keys here are "totalTrafficOuota" and "usedTrafficOuota", unlike the "Quota"
            /// keys in the login and reset data. Global's polling passes these two values to
            /// Quota.SetValues.
            /// </summary>
            [JsonProperty("totalTrafficOuota")]
            public long TotalTrafficOuota { get; set; }

            [JsonProperty("usedTrafficOuota")]
            public long UsedTrafficOuota { get; set; }

            [JsonProperty("history")]
            public History[] History { get; set; }

            [JsonProperty("userId")]
            public string UserId { get; set; }
        }
    }

    internal class ApiTrafficResponse
    {
        [JsonProperty("meta")]
        public ApiTrafficResponseJsonTypes.Meta Meta { get; set; }

        [JsonProperty("data")]
        public ApiTrafficResponseJsonTypes.Data Data { get; set; }
    }

    internal class ApiTrafficRequest
    {
    }

namespace ApiRegisterResponseJsonTypes
{
    public class Meta
    {
        [JsonProperty("apiCode")]
        public ApiErrorCodes.ApiCode ApiCode { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }
    }

    public class Data
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
} 

    public class ApiRegisterResponse
    {
        [JsonProperty("meta")]
        public ApiRegisterResponseJsonTypes.Meta Meta { get; set; }

        [JsonProperty("data")]
        public ApiRegisterResponseJsonTypes.Data Data { get; set; }
    }

    public class ApiLoginResponse
    {
        /// <summary>
        /// Its Meta and Data types are declared further down, in ApiLoginResponseJsonTypes.
        /// </summary>
        [JsonProperty("meta")]
        public ApiLoginResponseJsonTypes.Meta Meta { get; set; }

        [JsonProperty("data")]
        public ApiLoginResponseJsonTypes.Data Data { get; set; }
    }

namespace ApiPromoResponseJsonTypes
{
    public class Meta
    {
        [JsonProperty("apiCode")]
        public ApiErrorCodes.ApiCode ApiCode { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }
    }

    public class Data
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }

    internal class ApiPromoResponse
    {
        /// <summary>
        /// Reuses the register response's Meta and Data types. The Meta and Data declared beside
        /// this class are not what this envelope deserializes into.
        /// </summary>
        [JsonProperty("meta")]
        public ElbeVex.Model.CommApi.ApiRegisterResponseJsonTypes.Meta Meta { get; set; }

        [JsonProperty("data")]
        public ElbeVex.Model.CommApi.ApiRegisterResponseJsonTypes.Data Data { get; set; }
    }
} 

namespace ApiPasswordResetResponseJsonTypes
{
    public class Meta
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("apiCode")]
        public ApiErrorCodes.ApiCode ApiCode { get; set; }
    }

    public class Data
    {
        /// <summary>
        /// This type mixes public fields and properties, and Json.NET maps both through their
        /// JsonProperty names.
        /// </summary>
        [JsonProperty("userId")]
        public string UserId;

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("deviceIds")]
        public string[] DeviceIds;

        [JsonProperty("maximumDeviceIds")]
        public int MaximumDeviceIds { get; set; }

        [JsonProperty("username")]
        public string Username;

        [JsonProperty("password")]
        public string Password;

        [JsonProperty("customerEmail")]
        public string CustomerEmail;

        [JsonProperty("totalTrafficQuota")]
        public long TotalTrafficQuota { get; set; }

        [JsonProperty("usedTrafficQuota")]
        public long UsedTrafficQuota { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        /// <summary>
        /// History stays untyped here, while the login response uses the typed History class.
        /// </summary>
        [JsonProperty("history")]
        public object[] History;

        [JsonProperty("type")]
        public int Type { get; set; }
    }
}

namespace ApiLoginResponseJsonTypes
{
    public class Meta
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("apiCode")]
        public ApiErrorCodes.ApiCode ApiCode { get; set; }
    }

    public class Created
    {
        [JsonProperty("sec")]
        public int Sec { get; set; }

        [JsonProperty("usec")]
        public int Usec { get; set; }
    }

    public class History
    {
        [JsonProperty("created")]
        public Created Created { get; set; }

        [JsonProperty("logMessage")]
        public string LogMessage { get; set; }

        [JsonProperty("additionalProperties")]
        public object AdditionalProperties { get; set; }
    }

    public class InsertDate
    {
        [JsonProperty("sec")]
        public int Sec { get; set; }

        [JsonProperty("usec")]
        public int Usec { get; set; }
    }

    public class UpdateDate
    {
        [JsonProperty("sec")]
        public int Sec { get; set; }

        [JsonProperty("usec")]
        public int Usec { get; set; }
    }

    /// <summary>
    /// Account record returned on login, including device ids with their maximum, traffic quota
    /// totals, and insert and update timestamps.
    /// </summary>
    public class Data
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("deviceIds")]
        public string[] DeviceIds { get; set; }

        [JsonProperty("maximumDeviceIds")]
        public int MaximumDeviceIds { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("customerEmail")]
        public string CustomerEmail { get; set; }

        [JsonProperty("totalTrafficQuota")]
        public long TotalTrafficQuota { get; set; }

        [JsonProperty("usedTrafficQuota")]
        public long UsedTrafficQuota { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("history")]
        public History[] History { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("insertDate")]
        public InsertDate InsertDate { get; set; }

        [JsonProperty("updateDate")]
        public UpdateDate UpdateDate { get; set; }
    }
}
}
