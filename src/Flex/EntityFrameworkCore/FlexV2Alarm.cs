/*
 * Holds one alarm entry: its site and original site, the controller, subcontroller, RDRPTNumber
 * and point type numbers, priority and distribution numbers, several timestamps, status, key
 * number, tenant and acknowledgement details. There is no constructor, so plain ints start at 0
 * and every nullable field and string starts null. The hardware appears in more than one form:
 * PackedAddress, HdwAddress, HdwKey and HdwUniqueKey.
 */
using System;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2Alarm
    {
        public virtual int AlarmID { get; set; }
        public virtual int? OriginalSite { get; set; }
        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Subcontroller { get; set; }
        public virtual int RDRPTNumber { get; set; }
        public virtual int PointType { get; set; }
        public virtual string? Description { get; set; }
        public virtual int? AlarmPriority { get; set; }
        public virtual int? DistributionMask { get; set; }
        public virtual int? AcknowlegementIndex { get; set; }
        public virtual DateTime? SSPDateTime { get; set; }
        public virtual DateTime? DBDateTime { get; set; }
        public virtual DateTime? AckDateTime { get; set; }
        /// <summary>
        /// Source is a short while SrcSystem below is an int; both start at 0.
        /// </summary>
        public virtual short Source { get; set; }
        public virtual int? EventTypeIndex { get; set; }
        public virtual int AlarmStatus { get; set; }
        /// <summary>
        /// KeyNumber is a nullable decimal here but a nullable ulong in EngageDoorCredential, so
        /// turning this value into that one needs an explicit cast.
        /// </summary>
        public virtual decimal? KeyNumber { get; set; }
        public virtual int? TenantID { get; set; }
        public virtual string? AlarmData {get; set; }
        public virtual string? AckBy { get; set; }
        public virtual int? DisplayCode { get; set; }
        public virtual int? AlarmCount { get; set; }
        public virtual int? Display { get; set; }
        public virtual int? DoorID { get; set; }
        public virtual string? DispatchText { get; set; }
        public virtual int? PackedAddress { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual int SrcSystem { get; set; }
        public virtual DateTime? RTNDate { get; set; }
        public virtual string? HdwAddress  { get; set; }
        public virtual string? HdwKey { get; set; }
        public virtual int? UserID { get; set; }
        public virtual Guid? HdwUniqueKey { get; set; }
        public virtual string? Type { get; set; }
        public virtual Guid? PersonnelKey { get; set; }
    }
}
