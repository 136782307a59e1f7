using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : HardwareStatus table class.
 * 
 *  HardwareStatus table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// HardwareStatus table class
    /// </summary>
    public class DRARAVANHardwareStatus
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANHardwareStatus() 
        {
        }

        /// <summary>
        /// Address property: Primary Key
        /// </summary>
        public virtual long Address { get; set; }

        /// <summary>
        /// Online property: 
        /// </summary>
        public virtual bool? Online { get; set; }

        /// <summary>
        /// Masked property: 
        /// </summary>
        public virtual bool? Masked { get; set; }

        /// <summary>
        /// LastTranCode property: 
        /// </summary>
        public virtual int? LastTranCode { get; set; }

        /// <summary>
        /// DoorMode property: 
        /// </summary>
        public virtual int? DoorMode { get; set; }

        /// <summary>
        /// Active property: 
        /// </summary>
        public virtual bool? Active { get; set; }

        /// <summary>
        /// Alarm property: 
        /// </summary>
        public virtual bool? Alarm { get; set; }

        /// <summary>
        /// ForcedOpen property: 
        /// </summary>
        public virtual bool? ForcedOpen { get; set; }

        /// <summary>
        /// HeldOpen property: 
        /// </summary>
        public virtual bool? HeldOpen { get; set; }

        /// <summary>
        /// ForcedMasked property: 
        /// </summary>
        public virtual bool? ForcedMasked { get; set; }

        /// <summary>
        /// HeldMasked property: 
        /// </summary>
        public virtual bool? HeldMasked { get; set; }

        /// <summary>
        /// AlarmState property: 
        /// </summary>
        public virtual int? AlarmState { get; set; }

        /// <summary>
        /// Fault property: 
        /// </summary>
        public virtual int? Fault { get; set; }

        /// <summary>
        /// LastUpdate property: 
        /// </summary>
        public virtual DateTime? LastUpdate { get; set; }
    }
}
