/*
 * Holds one event row: when it happened and was added, where it came from by site, controller,
 * subcontroller and point number, its type, optional card and person details, free text and
 * hardware identifiers, and a Personnel navigation. It defines no Equals or GetHashCode, so two
 * instances are equal only when they are the same object.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class Transaction
    {
        public Transaction()
        {
            // These nullable fields start at 0 instead of null; EventTypeIndex, UserID and the
            // other unset nullables stay null.
            SSPTransIndex = 0;
            SourceNumber = 0;
            TransType = 0;
            CameraID = 0;
            CardFlags = 0;
            FacilityCode = 0;
            SrcSystem = 0;
        }

        public virtual int TransID { get; set; }
        public virtual int? SSPTransIndex { get; set; }
        public virtual DateTime? EventDateTime { get; set; }
        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Subcontroller { get; set; }
        public virtual int RDRPTNumber { get; set; }
        public virtual int? PointType { get; set; }
        public virtual short? Source { get; set; }
        public virtual int? SourceNumber { get; set; }
        public virtual int? TransType { get; set; }
        public virtual int? EventTypeIndex { get; set; }
        public virtual int TenantID { get; set; }
        public virtual int AntipassbackZone { get; set; }
        public virtual int DistributionMask { get; set; }
        /// <summary>
        /// KeyNumber is an unsigned 64-bit value, so it holds no negatives but reaches about
        /// 1.8e19.
        /// </summary>
        public virtual ulong? KeyNumber { get; set; }
        public virtual int ElevatorID { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string TransactionData { get; set; }
        public virtual int? CameraID { get; set; }
        public virtual bool Display { get; set; }
        public virtual int? CardFlags { get; set; }
        public virtual string HardwareDescription { get; set; }
        public virtual int? FacilityCode { get; set; }
        /// <summary>
        /// PanelTime, EventDateTime and DateAdded are separate nullable times; nothing here orders
        /// or converts between them.
        /// </summary>
        public virtual DateTime? PanelTime { get; set; }
        public virtual decimal? PackedAddress { get; set; }
        public virtual int? DNAUSN { get; set; }
        public virtual int? AlarmID { get; set; }
        public virtual string HdwAddr { get; set; }
        public virtual int? UserID { get; set; }
        public virtual DateTime? DateAdded { get; set; }
        public virtual int SrcSystem { get; set; }
        public virtual string LargeCard { get; set; }
        public virtual string HdwKey { get; set; }
        public virtual Guid? HdwUniqueKey { get; set; }

        /// <summary>
        /// Nothing in this class ties the Personnel navigation to UserID.
        /// </summary>
        public virtual Personnel Personnel { get; set; }
    }
}
