using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : PendingAlarm table class.
 * 
 *  PendingAlarm table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// PendingAlarm table class
    /// </summary>
    public class DRARAVANPendingAlarm 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANPendingAlarm() {
            // AlarmFlag, Status, StationID and SrcSystem are set to zero explicitly. These are
            // non-nullable ints, so zero is also what they would default to. A freshly created
            // pending alarm therefore reads as status 0, with no station and no source system,
            // until a caller fills these in. The nullable fields such as AlarmID and the dates
            // stay null.
            this.AlarmFlag = 0;
            this.Status = 0;
            this.StationID = 0;
            this.SrcSystem = 0;
        }

        /// <summary>
        /// ID property: 
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// AlarmID property: 
        /// </summary>
        public virtual int? AlarmID { get; set; }

        /// <summary>
        /// AlarmFlag property: 
        /// </summary>
        public virtual int AlarmFlag { get; set; }

        /// <summary>
        /// PackedAddress property: 
        /// </summary>
        public virtual int? PackedAddress { get; set; }

        /// <summary>
        /// UserName property: 
        /// </summary>
        public virtual string UserName { get; set; }

        /// <summary>
        /// DispatchText property: 
        /// </summary>
        public virtual string DispatchText { get; set; }

        /// <summary>
        /// StationName property: 
        /// </summary>
        public virtual string StationName { get; set; }

        /// <summary>
        /// AcknowledgeDate property: 
        /// </summary>
        public virtual DateTime? AcknowledgeDate { get; set; }

        /// <summary>
        /// Processed property: 
        /// </summary>
        public virtual DateTime? Processed { get; set; }

        /// <summary>
        /// DateAdded property: 
        /// </summary>
        public virtual DateTime? DateAdded { get; set; }

        /// <summary>
        /// Status property: 
        /// </summary>
        public virtual int Status { get; set; }

        /// <summary>
        /// StationID property: 
        /// </summary>
        public virtual int StationID { get; set; }

        /// <summary>
        /// SrcSystem property: 
        /// </summary>
        public virtual int SrcSystem { get; set; }

        /// <summary>
        /// HdwAddress property: 
        /// </summary>
        public virtual string HdwAddress { get; set; }
    }
}
