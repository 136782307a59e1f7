/*
 * Holds nullable flags and numbers for one integration's settings, so a caller can tell an unset
 * value apart from false or zero.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class Bosch
    {
        public bool? AutoPasscode { get; set; }
        public int? NameFormat { get; set; }
        public int? PasscodeLength { get; set; }
        public bool? PasscodeMode { get; set; }
        public int? StartUserId { get; set; }
        public int? ReceivedHostPort { get; set; }
        public bool? LimitBoschWhoDoesNotHaveAccessToBoschOnly { get; set; }
    }
}
