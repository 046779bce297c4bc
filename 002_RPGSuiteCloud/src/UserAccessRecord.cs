using System;

namespace RPGSuiteCloud
{
	/// <summary>
	/// The cloud API's answer to a login: the tokens, their lifetime in seconds, the user and the
	/// oldest app version the server still serves.
	/// </summary>
	public class UserAccessRecord
	{
		public string access_token { get; set; }
		public string refresh_token { get; set; }
		public int expires_in { get; set; }
		public float minimum_game_version_supported { get; set; }
		public UserRecord UserRecord { get; set; }
	}

	public class UserRecord
	{
		public string ID { get; set; }
		public string Username { get; set; }
		public string Email { get; set; }
	}

	/// <summary>
	/// The token that the asset calls send, taken from a login's record.
	/// </summary>
	public class UserAccessToken
	{
		public UserAccessToken(UserAccessRecord record)
		{
			access_token = record.access_token;
			refresh_token = record.refresh_token;
			expires = DateTime.UtcNow.AddSeconds(record.expires_in);
		}

		public string access_token { get; private set; }
		public string refresh_token { get; private set; }
		public DateTime expires { get; private set; }
	}
}
