using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an IsonasLevel record.
    /// </summary>
    public class IsonasLevel
    {
        /// <summary>
        /// Nothing is set here. ID and DefaultTimeZone start at 0, Description is null, and
        /// ValidFrom and ValidTo are null, so no validity window applies until they are set.
        /// </summary>
        public IsonasLevel()
        {
    }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.IsonasLevels
        /// </summary>
        public virtual int UniqueKey { get; set; }

        /// <summary>
        /// Database column ID in table cpodbo.IsonasLevels
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.IsonasLevels
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column DefaultTimeZone in table cpodbo.IsonasLevels
        /// </summary>
        public virtual int DefaultTimeZone { get; set; }

        /// <summary>
        /// Database column ValidFrom in table cpodbo.IsonasLevels
        /// </summary>
        public virtual DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Database column ValidTo in table cpodbo.IsonasLevels
        /// </summary>
        public virtual DateTime? ValidTo { get; set; }

    }
}
