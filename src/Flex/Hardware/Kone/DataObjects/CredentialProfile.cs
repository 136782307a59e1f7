using System;

namespace Flex.Hardware.Kone.DataObjects
{
    /// <summary>
    /// The KONE settings of a credential: the key of its call type, or null when none is chosen.
    /// </summary>
    public class CredentialProfile
    {
        public Guid? CallType { get; set; }
    }
}
