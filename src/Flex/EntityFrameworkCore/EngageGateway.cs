/*
 * Holds one gateway's settings: network addressing, server URLs, keep-alive time, login details
 * and device details, plus the doors attached to it. Equals and GetHashCode both depend only on
 * the pair of Site and ID, so two separate objects with the same pair compare equal in
 * collections. A gateway points up to an EngageSite and down to a list of EngageDoor records,
 * which the constructor starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class EngageGateway
    {
        public virtual int Site { get; set; }
        public virtual int ID { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Description { get; set; }
        public virtual string? TimeZoneId { get; set; }
        public virtual bool DaylightSavings { get; set; }
        public virtual int HostProtocol { get; set; }
        public virtual bool SshEnable { get; set; }
        public virtual int InterfaceId { get; set; }
        public virtual bool InterfaceEnable { get; set; }
        public virtual int AddressingMethod { get; set; }
        public virtual string? IpAddress { get; set; }
        public virtual string? GatewayAddress { get; set; }
        public virtual string? SubnetMask { get; set; }
        public virtual string? DnsAddress { get; set; }
        public virtual string? DnsAddressAlt { get; set; }
        public virtual string? ServerUrl { get; set; }
        public virtual string? CaServerUrl { get; set; }
        public virtual int KeepAliveTime { get; set; }
        public virtual string? SiteReference { get; set; }
        public virtual string? DeviceReference { get; set; }
        public virtual string? FriendlyName { get; set; }
        public virtual string? DeviceType { get; set; }
        public virtual string? SerialNumberShort { get; set; }
        public virtual string? SerialNumberLong { get; set; }
        public virtual string? UserName { get; set; }
        public virtual string? Password { get; set; }
        public virtual string? EtherMacAddress { get; set; }
        public virtual string? MacAddress { get; set; }
        public virtual int HostMacro { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual string? FirmwareVersion { get; set; }
        public virtual EngageSite? EngageSite { get; set; }
        public virtual IList<EngageDoor>? EngageDoors { get; set; }

        public EngageGateway()
        {
            HostMacro = 0;
            // Starting with an empty list lets callers add doors without a null check, unless
            // something later sets the property to null.
            EngageDoors = new List<EngageDoor>();
        }

        public override bool Equals(object obj)
        {
         EngageGateway? val= obj as EngageGateway;

         if (val == null)
            return false;

         // Site is compared first and then ID; every other field may differ and the objects still
         // compare equal.
         if (!Site.Equals(val.Site))
            return false;

         if (!ID.Equals(val.ID))
            return false;
 
         return true;
        }
 
        public override int GetHashCode()
        {
           // Example: Site 2 and ID 3 give (91 + 2) * 7 + 3 = 654; equal pairs always hash alike,
           // as Equals requires.
           return (13 * 7 + Site.GetHashCode()) * 7 + ID.GetHashCode();  
        }

    }
}
