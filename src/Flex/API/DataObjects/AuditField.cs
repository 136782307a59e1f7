/*
 * Serializable record of one field change. It holds the table and field name, the operation, the
 * original and new values, and a property type code. A flag marks system operations.
 */
using System;
using Flex.Audit;

namespace Flex.API.DataObjects
{
    [Serializable]
    public class AuditField
    {
        public virtual int ChangeSource { get; set; }
        public virtual string FieldName { get; set; }
        public virtual AuditFieldOperation Operation { get; set; }
        public virtual string OriginalValue { get; set; }
        public virtual AuditPropertyTypeCode PropertyType { get; set; }
        public virtual bool SystemOperation { get; set; }
        public virtual string TableName { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual string Value { get; set; }
    }
}
