/*
 * Holds the fields an operator update sends: new password, email and current password.
 */
using System.ComponentModel.DataAnnotations;

namespace Flex.Client.DataObjects
{
    public class OperatorUpdateInfo
    {
        public string Password { get; set; }
        public string Email { get; set; }
        public string CurrentPassword { get; set; }

    }
}
