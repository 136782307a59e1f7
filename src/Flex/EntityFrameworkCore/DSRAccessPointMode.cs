using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#region Operational Notes
/* Project: Flex6RC1 : DSRAccessPointMode table class.
 * 
 *  DSRAccessPointMode table class.
 */
#endregion

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// DSRAccessPointMode table class
    /// </summary>
    public class DSRAccessPointMode 
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DSRAccessPointMode()
        {
            // ModeType starts at 0, the int default. ScheduleID and Status are not set and are
            // also 0, so a new mode cannot be told apart from one that was explicitly given type 0
            // and schedule 0. DSRUniqueKey is a string and not a Guid, so matching it against the
            // Guid UniqueKey of another row needs a conversion.
            this.ModeType = 0;
        }

        /// <summary>
        /// ID property: Primary Key
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// DSRUniqueKey property: 
        /// </summary>
        public virtual string DSRUniqueKey { get; set; }

        /// <summary>
        /// ModeType property: 
        /// </summary>
        public virtual int ModeType { get; set; }

        /// <summary>
        /// ScheduleID property: 
        /// </summary>
        public virtual int ScheduleID { get; set; }

        /// <summary>
        /// Status property: 
        /// </summary>
        public virtual int Status { get; set; }

        /// <summary>
        /// Description property: 
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// CreateDate property: 
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// CreateUser property: 
        /// </summary>
        public virtual string CreateUser { get; set; }

        /// <summary>
        /// LastChange property: 
        /// </summary>
        public virtual DateTime LastChange { get; set; }

        /// <summary>
        /// LastChangeUser property: 
        /// </summary>
        public virtual string LastChangeUser { get; set; }

        /// <summary>
        /// UniqueKey property:
        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }
    }
}
