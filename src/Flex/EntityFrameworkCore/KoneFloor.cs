using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneFloor record.
    /// </summary>
    public class KoneFloor
    {
        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneFloors
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneFloors
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneFloors
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

    }
}
