/*
 * Links one credential to a personnel record, with its card number, active flag and card and
 * cardholder type codes, as a plain property bag.
 */
namespace Flex.Hardware.DataObjects
{
    public class AccessLevelPersonnelCredentialItem
    {
        public string LegacyCardNumber { get; set; }
        public bool Active { get; set; }
        public System.Guid CredentialKey { get; set; }
        public System.Guid PersonnelKey { get; set; }
        public int CardType { get; set; }
        public int CardholderType { get; set; }
    }

}
