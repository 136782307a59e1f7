/*
 * Cardholder group summary with name, description, member count, Guid key and an optional tenant
 * id.
 */
using System;


namespace Flex.API.DataObjects
{
    public class CardholderGroup
    {
        public virtual string Description { get; set; }
        public virtual int MemberCount { get; set; }
        public virtual string Name { get; set; }  
        public virtual Guid UniqueKey { get; set; }
        public virtual int? TenantId { get; set; }
    }
}
