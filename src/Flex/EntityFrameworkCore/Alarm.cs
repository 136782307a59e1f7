/*
 * Carries one alarm record: where it came from (site, controller, subcontroller and point), its
 * text, several timestamps, status and counts, plus an optional Personnel object. Properties are
 * independent virtual auto-properties with no validation. The class does not override Equals, so
 * two Alarm objects are equal only when they are the same instance.
 */
using System;


namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// AlarmFromDatabase class, for Alarm
    ///</summary>
    public class Alarm
    {
        /// <summary>
        /// Source, EventTypeIndex and AlarmStatus start at 1 and SrcSystem at 0. AlarmID, Site and
        /// the other non-nullable ints default to 0, and every nullable field and string starts
        /// null.
        /// </summary>
        public Alarm()
		{
			this.Source = 1;
             this.EventTypeIndex = 1;
             this.AlarmStatus = 1;
             this.SrcSystem = 0;
		}

		#region Prototypal Properties

        public virtual int AlarmID { get; set; }

        public virtual int? OriginalSite { get; set; }

        public virtual int Site { get; set; }

        public virtual int Controller { get; set; }

        public virtual int Subcontroller { get; set; }

        public virtual int RDRPTNumber { get; set; }

        public virtual int PointType { get; set; }

        public virtual string Description { get; set; }

        public virtual int? AlarmPriority { get; set; }

        public virtual int? DistributionMask { get; set; }

        public virtual int? AcknowlegementIndex { get; set; }

        public virtual DateTime? SSPDateTime { get; set; }

        public virtual DateTime? DBDateTime { get; set; }

        public virtual DateTime? AckDateTime { get; set; }

        /// <summary>
        /// Source is a short, unlike the int fields, so values outside -32768 to 32767 don't fit.
        /// </summary>
        public virtual short Source { get; set; }

        public virtual int? EventTypeIndex { get; set; }

        public virtual int AlarmStatus { get; set; }

        /// <summary>
        /// KeyNumber is an unsigned 64-bit value, wider than every other numeric field in this
        /// class.
        /// </summary>
        public virtual ulong? KeyNumber { get; set; }

        public virtual int? TenantID { get; set; }

        public virtual string AlarmData { get; set; }

        public virtual string AckBy { get; set; }

        public virtual int? DisplayCode { get; set; }

        public virtual int? AlarmCount { get; set; }

        public virtual int? Display { get; set; }

        public virtual int? DoorID { get; set; }

        public virtual string DispatchText { get; set; }

        public virtual int? PackedAddress { get; set; }

        public virtual int? DNAUSN { get; set; }

        public virtual int SrcSystem { get; set; }

        public virtual DateTime? RTNDate { get; set; }

        public virtual string HdwAddress { get; set; }

        public virtual string HdwKey { get; set; }

        public virtual int? UserID { get; set; }

        public virtual System.Guid? HdwUniqueKey { get; set; }

		#endregion

		#region Foreign Key Properties

        		#endregion
		#region Navigation Properties

        public virtual Personnel Personnel
        {
            get; set;
        }


		#endregion

    }
}
