/*
 * Deactivation options, where CredentialUniqueKeys defaults to an empty array, not null, and the
 * type filters stay null until set.
 */
using System;

namespace Flex.API.DataObjects
{
    public class DeactivateCardholder
    {
        public bool DeactivateAll { get; set; }
        public int? CardholderType { get; set; }
        public Guid[] CredentialUniqueKeys { get; set; } = Array.Empty<Guid>();
        public int? CredentialType { get; set; }
    }
}
