/*
 * Holds one field entry under a FlexV2Audit: table and field names, new and original values,
 * property type, change source, operation, a SystemOperation flag that starts false, and an
 * optional Key. Equality and hashing use UniqueKey plus Index only.
 */
using System;
using System.Linq;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2AuditField
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual int Index { get; set; }
        public virtual string? TableName { get; set; }
        public virtual string? FieldName { get; set; }
        public virtual string? Value { get; set; }
        public virtual string? OriginalValue { get; set; }
        public virtual int PropertyType { get; set; }
        public virtual int ChangeSource { get; set; }
        public virtual int Operation { get; set; }
        public virtual bool SystemOperation { get; set; }
        public virtual Guid? Key { get; set; }
        public virtual FlexV2Audit? AuditRecord { get; set; }

        public FlexV2AuditField()
        {
            SystemOperation = false;
        }


        public override bool Equals(object obj)
        {
         FlexV2AuditField? val= obj as FlexV2AuditField;

         if (val == null)
            return false;

         if (!UniqueKey.Equals(val.UniqueKey))
            return false;
         if (!Index.Equals(val.Index))
            return false;
 
         return true;
        }
 
        public override int GetHashCode()
        {
           // This is the same formula as in FlexV2AuditDetail, so a field and a detail with the
           // same UniqueKey and Index hash alike. Equals still returns false across the two types,
           // because the as cast yields null.
           return (13 * 7 + UniqueKey.GetHashCode()) * 7 + Index.GetHashCode();  
        }
 

    }
}
