using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KoneGroup record.
    /// </summary>
    public class KoneGroup
    {
        /// <summary>
        /// All five ports default to 2005, so an unset backup port matches the primary port. The IP
        /// strings stay null until set.
        /// </summary>
        public KoneGroup()
        {
            this.PortPrimary=2005;
            this.PortBackup=2005;
            this.PortBackup2=2005;
            this.PortBackup3=2005;
            this.PortBackup4=2005;
    }

        /// <summary>
        /// Database column Id in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Database column Floors in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int Floors { get; set; }

        /// <summary>
        /// Database column Elevators in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int Elevators { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column IPPrimary in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string IPPrimary { get; set; }

        /// <summary>
        /// Database column IPBackup in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string IPBackup { get; set; }

        /// <summary>
        /// Database column PortPrimary in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int PortPrimary { get; set; }

        /// <summary>
        /// Database column PortBackup in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int PortBackup { get; set; }

        /// <summary>
        /// Database column IPBackup2 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string IPBackup2 { get; set; }

        /// <summary>
        /// Database column IPBackup3 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string IPBackup3 { get; set; }

        /// <summary>
        /// Database column IPBackup4 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual string IPBackup4 { get; set; }

        /// <summary>
        /// Database column PortBackup2 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int PortBackup2 { get; set; }

        /// <summary>
        /// Database column PortBackup3 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int PortBackup3 { get; set; }

        /// <summary>
        /// Database column PortBackup4 in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual int PortBackup4 { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.Flex_KoneGroups
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

    }
}
