using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRDSR.
    /// </summary>
    public class DSRDSR
    {
        /// <summary>
        /// The list is created here so DSRAccessPoints is never null on a freshly constructed
        /// object. Code can add to it without a null check, though a later setter call can still
        /// replace it.
        /// </summary>
        public DSRDSR()
        {
            // The List is only the starting value; EF Core may fill or swap the collection when it
            // loads related rows.
            DSRAccessPoints = new List<DSRAccessPoint>();
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRDSR.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRDSR.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column URL of table dbo.DSRDSR.
        /// </summary>
        public virtual string URL { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRDSR.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column DSRStatus of table dbo.DSRDSR.
        /// </summary>
        public virtual string DSRStatus { get; set; } 
                
        /// <summary>
        /// Maps to column DSRConnectTime of table dbo.DSRDSR.
        /// </summary>
        public virtual DateTime? DSRConnectTime { get; set; } 
                
        /// <summary>
        /// Maps to column DefFacCode of table dbo.DSRDSR.
        /// </summary>
        public virtual int? DefFacCode { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRDSR.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRDSR.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRDSR.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRDSR.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column Version of table dbo.DSRDSR.
        /// </summary>
        public virtual string Version { get; set; } 
                
        /// <summary>
        /// Maps to column UseSSL of table dbo.DSRDSR.
        /// </summary>
        public virtual int UseSSL { get; set; } 
                
        /// <summary>
        /// Maps to column Port of table dbo.DSRDSR.
        /// </summary>
        public virtual int Port { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRDSR.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
        /// <summary>
        /// The navigation is virtual and typed as IList, so EF Core can substitute its own
        /// collection or a proxy.
        /// </summary>
        public virtual IList<DSRAccessPoint> DSRAccessPoints { get; set; }
    }
}
