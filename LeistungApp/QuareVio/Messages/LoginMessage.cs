/*
 * Credentials payload with its MessagingCenter key; the shared Logout instance has both Email and
 * Password null.
 */
namespace QuareVio.Messages
{
	public class LoginMessage
	{
		public const string Key = "LoginMessage";

		public string Email { get; set; }

		public string Password { get; set; }

        public static readonly LoginMessage Logout = new LoginMessage
        {
            Email = null,
            Password = null
        };
	}
}
