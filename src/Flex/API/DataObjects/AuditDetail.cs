/*
 * Serializable name/value pair with an index and a property type code, keyed by Guid.
 */
using System;
using Flex.Audit;

namespace Flex.API.DataObjects
{
    [Serializable]
    public class AuditDetail
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
        public virtual int Index { get; set; }
        public virtual AuditPropertyTypeCode PropertyType { get; set; }
    }
}
