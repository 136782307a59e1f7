using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneCallType record.
    /// </summary>
    public class KoneCallType
    {
        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneCallTypes
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneCallTypes
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneCallTypes
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

    }
}
