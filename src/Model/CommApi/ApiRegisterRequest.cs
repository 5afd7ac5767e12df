/*
 * Registration and login request payloads, derived from GlobalApiClass, whose public fields are
 * marked for data-contract serialization.
 */
using System.Runtime.Serialization.Json;
using AbLanguage;
using System.Runtime.Serialization;

namespace ElbeVex.Model.CommApi
{
	class ApiRegisterRequest : GlobalApiClass
	{
		/// <summary>
		/// Unlike the other fields, which start null, username starts as an empty string.
		/// </summary>
		[DataMember]
		public string username = "";
		[DataMember]
		public string password;
		[DataMember]
		public string email;
	}

	class ApiLoginRequest : GlobalApiClass
	{
		[DataMember]
		public string username;
		[DataMember]
		public string password;
	}
}
