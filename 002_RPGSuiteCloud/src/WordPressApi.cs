using System;
using Newtonsoft.Json;

namespace RPGSuiteCloud
{
	/// <summary>
	/// The cloud API signed in with a shop (WordPress) account: Login sends the username and password in
	/// the login path's query and, on success, keeps the record and its token for the asset calls.
	/// </summary>
	public class WordPressApi : Api
	{
		private readonly string _username;
		private readonly string _password;

		public WordPressApi(string username, string password)
		{
			_username = username ?? string.Empty;
			_password = password ?? string.Empty;
		}

		public override void Login(Action<bool, UserAccessRecord> callback)
		{
			var uri = new Uri(_awsLambdaRootUrl + _api[ApiTableIndices.UserLogin]
				+ "?username=" + Uri.EscapeDataString(_username)
				+ "&password=" + Uri.EscapeDataString(_password));

			_provider.Login(uri, JsonConvert.DeserializeObject<UserAccessRecord>, (success, record) =>
			{
				if (!success || record == null)
				{
					callback?.Invoke(false, null);
					return;
				}
				_wordPressUserInformation = record;
				UserAccessToken = new UserAccessToken(record);
				callback?.Invoke(true, record);
			});
		}
	}
}
