using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : HardwareControl table class.
 * 
 *  HardwareControl table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// HardwareControl table class
    /// </summary>
    public class DRARAVANHardwareControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DRARAVANHardwareControl() 
        {
        }

        /// <summary>
        /// Primary Key
        /// </summary>
        public virtual int HardwareControlID { get; set; }

        /// <summary>
        /// DRARAVANSite property: Controller serial number
        /// </summary>
        public virtual int DRARAVANSite { get; set; }

        /// <summary>
        /// DNASSP property: SubControllerID
        /// </summary>
        public virtual int DNASSP { get; set; }

        /// <summary>
        /// CommandOrder property: 
        /// </summary>
        public virtual int CommandOrder { get; set; }

        /// <summary>
        /// DRARAVANCommand property: 
        /// </summary>
        public virtual int DRARAVANCommand { get; set; }

        /// <summary>
        /// DRARAVANStation property: 
        /// </summary>
        public virtual int DRARAVANStation { get; set; }

        /// <summary>
        /// VariableQty property: 
        /// </summary>
        public virtual int VariableQty { get; set; }

        /// <summary>
        /// DRARAVANVariable1 property: 
        /// </summary>
        public virtual int DRARAVANVariable1 { get; set; }

        /// <summary>
        /// DRARAVANVariable2 property: 
        /// </summary>
        public virtual int DRARAVANVariable2 { get; set; }

        /// <summary>
        /// DRARAVANVariable3 property: 
        /// </summary>
        public virtual int DRARAVANVariable3 { get; set; }

        /// <summary>
        /// DRARAVANVariable4 property: 
        /// </summary>
        public virtual int DRARAVANVariable4 { get; set; }

        /// <summary>
        /// DRARAVANVariable5 property: 
        /// </summary>
        public virtual int DRARAVANVariable5 { get; set; }

        /// <summary>
        /// DRARAVANVariable6 property: 
        /// </summary>
        public virtual int DRARAVANVariable6 { get; set; }

        /// <summary>
        /// DRARAVANVariable7 property: 
        /// </summary>
        public virtual int DRARAVANVariable7 { get; set; }

        /// <summary>
        /// DRARAVANVariable8 property: 
        /// </summary>
        public virtual int DRARAVANVariable8 { get; set; }

        /// <summary>
        /// DRARAVANVariable9 property: 
        /// </summary>
        public virtual int DRARAVANVariable9 { get; set; }

        /// <summary>
        /// DRARAVANStringData property: 
        /// </summary>
        public virtual string DRARAVANStringData { get; set; }

        /// <summary>
        /// DateSent property: 
        /// </summary>
        public virtual DateTime DateSent { get; set; }

        /// <summary>
        /// DateRequested property: 
        /// </summary>
        public virtual DateTime DateRequested { get; set; }

        /// <summary>
        /// RequestedBy property: 
        /// </summary>
        public virtual string RequestedBy { get; set; }

        /// <summary>
        /// DRARAVANStatus property: 
        /// </summary>
        public virtual int DRARAVANStatus { get; set; }

        /// <summary>
        /// AuditText proporty:
        /// </summary>
        public virtual string AuditText { get; set; }

        /// <summary>
        /// DataSent property:
        /// </summary>
        public virtual int? DataSent { get; set; }

        /// <summary>
        /// KeyNumber property:
        /// </summary>
        public virtual ulong? KeyNumber { get; set; }
    }
}
