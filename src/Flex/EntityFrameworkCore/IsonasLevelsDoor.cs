namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an IsonasLevelsDoor record.
    /// </summary>
    public class IsonasLevelsDoor
    {
        /// <summary>
        /// All columns keep CLR defaults of 0 here. Instances compare by reference, since no Equals
        /// override exists.
        /// </summary>
        public IsonasLevelsDoor()
        {
    }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.IsonasLevelsDoors
        /// </summary>
        public virtual int UniqueKey { get; set; }

        /// <summary>
        /// Database column LevelKey in table cpodbo.IsonasLevelsDoors
        /// </summary>
        public virtual int LevelKey { get; set; }

        /// <summary>
        /// Database column DoorSite in table cpodbo.IsonasLevelsDoors
        /// </summary>
        public virtual int DoorSite { get; set; }

        /// <summary>
        /// Database column DoorId in table cpodbo.IsonasLevelsDoors
        /// </summary>
        public virtual int DoorId { get; set; }

        /// <summary>
        /// Database column TimeZoneId in table cpodbo.IsonasLevelsDoors
        /// </summary>
        public virtual int TimeZoneId { get; set; }

    }
}
