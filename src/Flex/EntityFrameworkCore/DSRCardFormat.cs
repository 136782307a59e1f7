using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Object model for table dbo.DSRCardFormat.
    /// </summary>
    public class DSRCardFormat
    {
        /// <summary>
        /// DefFacCode, ReverseBytes and ReverseBits are each set to 0, which matches the int
        /// default. MaxCardValue is a long, unlike MaxFacValue, so card values may exceed the int
        /// range.
        /// </summary>
        public DSRCardFormat()
        {
            // The mask columns (CardMask, ParityMask1 to 3) are not initialized here and stay null
            // on a new object until assigned.
            DefFacCode = 0 ;
            ReverseBytes = 0 ;
            ReverseBits = 0 ;
        }

        /// <summary>
        /// Maps to column ID of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int ID { get; set; } 
                
        /// <summary>
        /// Maps to column DSRCredentialType of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int DSRCredentialType { get; set; } 
                
        /// <summary>
        /// Maps to column Description of table dbo.DSRCardFormat.
        /// </summary>
        public virtual string Description { get; set; } 
                
        /// <summary>
        /// Maps to column MaxCardValue of table dbo.DSRCardFormat.
        /// </summary>
        public virtual long MaxCardValue { get; set; } 
                
        /// <summary>
        /// Maps to column MaxFacValue of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int MaxFacValue { get; set; } 
                
        /// <summary>
        /// Maps to column DefFacCode of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int DefFacCode { get; set; } 
                
        /// <summary>
        /// Maps to column CardMask of table dbo.DSRCardFormat.
        /// </summary>
        public virtual string CardMask { get; set; } 
                
        /// <summary>
        /// Maps to column ParityMask1 of table dbo.DSRCardFormat.
        /// </summary>
        public virtual string ParityMask1 { get; set; } 
                
        /// <summary>
        /// Maps to column ParityMask2 of table dbo.DSRCardFormat.
        /// </summary>
        public virtual string ParityMask2 { get; set; } 
                
        /// <summary>
        /// Maps to column ParityMask3 of table dbo.DSRCardFormat.
        /// </summary>
        public virtual string ParityMask3 { get; set; } 
                
        /// <summary>
        /// Maps to column ReverseBytes of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int ReverseBytes { get; set; } 
                
        /// <summary>
        /// Maps to column ReverseBits of table dbo.DSRCardFormat.
        /// </summary>
        public virtual int ReverseBits { get; set; } 
                
        /// <summary>
        /// Maps to column UniqueKey of table dbo.DSRCardFormat.
        /// </summary>
        public virtual Guid UniqueKey { get; set; } 
                
    }
}
