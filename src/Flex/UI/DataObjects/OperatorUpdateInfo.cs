/*
 * Carries an operator's new password, email and current password for an update request.
 */
namespace Flex.UI.DataObjects
{
	public class OperatorUpdateInfo
	{
		public string Password { get; set; }
		public string Email { get; set; }
		public string CurrentPassword { get; set; }
	}
}
