/*
 * Holds one indexed name and value pair under a FlexV2Audit, with equality defined by UniqueKey
 * plus Index.
 */
using System;
using System.Linq;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2AuditDetail
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual int Index { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Value { get; set; }
        public virtual int PropertyType { get; set; }
        public virtual FlexV2Audit? AuditRecord { get; set; }

        public override bool Equals(object obj)
        {
         FlexV2AuditDetail? val= obj as FlexV2AuditDetail;

         if (val == null)
            return false;

         // Name, Value and AuditRecord play no part in equality, so two details that share a
         // UniqueKey but have different Index values stay distinct.
         if (!UniqueKey.Equals(val.UniqueKey))
            return false;
         if (!Index.Equals(val.Index))
            return false;
 
         return true;
        }
 
        public override int GetHashCode()
        {
           return (13 * 7 + UniqueKey.GetHashCode()) * 7 + Index.GetHashCode();  
        }
    }
}
