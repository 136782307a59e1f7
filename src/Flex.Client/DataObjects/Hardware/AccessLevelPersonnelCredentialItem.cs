/*
 * Carries one credential's link to a person, with its legacy card number, active flag and numeric
 * card and cardholder types.
 */
using System;

namespace Flex.Client.DataObjects.Hardware
{
    public class AccessLevelPersonnelCredentialItem
    {
        public string? LegacyCardNumber { get; set; }

        public Guid PersonnelKey { get; set; }

        public Guid CredentialKey { get; set; }

        public bool Active { get; set; }

        public int CardType { get; set; }

        public int CardholderType { get; set; }
    }
}
