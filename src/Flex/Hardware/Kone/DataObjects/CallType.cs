using System;

namespace Flex.Hardware.Kone.DataObjects
{
    /// <summary>
    /// A call type that a credential profile names by its UniqueKey.
    /// </summary>
    public class CallType
    {
        public string Description { get; set; }

        public Guid UniqueKey { get; set; }
    }
}
