/*
 * Payload and MessagingCenter key for alert requests; App shows each one as an alert dialog,
 * whatever its Type.
 */
namespace QuareVio.Messages
{
	public enum AlertMessageType
	{
		Alert,
		Toast,
		SnackOk,
		SnackCancel,
	}

	public class AlertMessage
	{
		public const string Key = "AlertMessage";

		public AlertMessageType Type { get; set; }

		public string Title { get; set; }

		public string Message { get; set; }
	}
}
