using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneFloorGroup record.
    /// </summary>
    public class KoneFloorGroup
    {
        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneFloorGroups
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Name in table cpodbo.Flex_KoneFloorGroups
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Database column DefaultTZ in table cpodbo.Flex_KoneFloorGroups
        /// </summary>
        public virtual int DefaultTZ { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneFloorGroups
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

    }
}
