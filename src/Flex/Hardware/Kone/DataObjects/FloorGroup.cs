using System;

namespace Flex.Hardware.Kone.DataObjects
{
    /// <summary>
    /// A floor group of the elevator system.
    /// </summary>
    public class FloorGroup
    {
        public string Address { get; set; }

        public string Description { get; set; }

        public Guid UniqueKey { get; set; }
    }
}
