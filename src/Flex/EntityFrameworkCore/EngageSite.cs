/*
 * Holds one site's number, key, name, reference and default operator details, and the gateways and
 * doors under it. The constructor sets SiteNumber to 0 and starts both lists empty, while
 * EngageGateway and EngageDoor each point back through an EngageSite reference.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class EngageSite
    {
        public virtual int SiteNumber { get; set; }
        public virtual string? SiteKey { get; set; }
        public virtual string? SiteName { get; set; }
        public virtual string? SiteReference { get; set; }
        public virtual string? DefSiteOperator { get; set; }
        public virtual string? DefSitePassword { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual IList<EngageGateway>? EngageGateways { get; set; }
        public virtual IList<EngageDoor>? EngageDoors { get; set;}
        
        public EngageSite()
        {
            SiteNumber = 0;
            EngageGateways = new List<EngageGateway>();
            EngageDoors = new List<EngageDoor>();
        }
 
    }
}
