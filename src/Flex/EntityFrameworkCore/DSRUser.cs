using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRUser.
    /// </summary>
    public class DSRUser
    {
        /// <summary>
        /// Status starts at 0, the same as the int default. There is no Equals override, so two
        /// instances with the same KeyCardID compare by reference.
        /// </summary>
        public DSRUser()
        {
            Status = 0 ;
        }

        /// <summary>
        /// Maps to column KeyCardID of table dbo.DSRUser.
        /// </summary>
        public virtual int KeyCardID { get; set; } 
                
        /// <summary>
        /// Maps to column UserID of table dbo.DSRUser.
        /// </summary>
        public virtual int UserID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRUniqueKey of table dbo.DSRUser.
        /// </summary>
        public virtual string DSRUniqueKey { get; set; } 
                
        /// <summary>
        /// Maps to column CredentialFormat of table dbo.DSRUser.
        /// </summary>
        public virtual int CredentialFormat { get; set; } 
                
        /// <summary>
        /// Maps to column CredentialValue of table dbo.DSRUser.
        /// </summary>
        public virtual string CredentialValue { get; set; } 
                
        /// <summary>
        /// Maps to column FacilityCode of table dbo.DSRUser.
        /// </summary>
        public virtual int FacilityCode { get; set; } 
                
        /// <summary>
        /// Maps to column CredFormat2 of table dbo.DSRUser.
        /// </summary>
        public virtual int CredFormat2 { get; set; } 
                
        /// <summary>
        /// Maps to column CredValue2 of table dbo.DSRUser.
        /// </summary>
        public virtual string CredValue2 { get; set; } 
                
        /// <summary>
        /// Maps to column FacCode2 of table dbo.DSRUser.
        /// </summary>
        public virtual int FacCode2 { get; set; } 
                
        /// <summary>
        /// Maps to column ActivateDate of table dbo.DSRUser.
        /// </summary>
        public virtual DateTime? ActivateDate { get; set; } 
                
        /// <summary>
        /// Maps to column DeActivateDate of table dbo.DSRUser.
        /// </summary>
        public virtual DateTime? DeActivateDate { get; set; } 
                
        /// <summary>
        /// Maps to column Status of table dbo.DSRUser.
        /// </summary>
        public virtual int Status { get; set; } 
                
        /// <summary>
        /// Maps to column CreateDate of table dbo.DSRUser.
        /// </summary>
        public virtual DateTime CreateDate { get; set; } 
                
        /// <summary>
        /// Maps to column CreateUser of table dbo.DSRUser.
        /// </summary>
        public virtual string CreateUser { get; set; } 
                
        /// <summary>
        /// Maps to column LastChange of table dbo.DSRUser.
        /// </summary>
        public virtual DateTime LastChange { get; set; } 
                
        /// <summary>
        /// Maps to column LastChangeUser of table dbo.DSRUser.
        /// </summary>
        public virtual string LastChangeUser { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRUser.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
