/*
 * Holds one site driver row with controller and subcontroller values, port and address fields and
 * a Guid key, plus Channel and Controller lists that the constructor starts empty. Unlike Site, it
 * keeps default reference equality.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class SiteDriver
    {
        public SiteDriver()
        {
            Channels = new List<Channel>();
            ControllerRecords = new List<Controller>();
        }

        public virtual int Site { get; set; }
        public virtual string SiteName { get; set; }
        public virtual string SiteDescription { get; set; }
        public virtual int LocalPort { get; set; }
        public virtual string SiteLocation { get; set; }
        public virtual bool SiteEnabled { get; set; }
        /// <summary>
        /// The int Controllers and the ControllerRecords list are separate members; nothing in this
        /// class keeps them in step.
        /// </summary>
        public virtual int Controllers { get; set; }
        public virtual int Subcontrollers { get; set; }
        public virtual int SiteSpare1 { get; set; }
        public virtual int SiteSpare2 { get; set; }
        public virtual int? HostMacro { get; set; }
        public virtual decimal? PackedAddress { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual bool IsFQDN { get; set; }
        public virtual Guid UniqueKey { get; set; }

        public virtual IList<Channel> Channels { get; set; }
        public virtual IList<Controller> ControllerRecords { get; set; }
    }
}
