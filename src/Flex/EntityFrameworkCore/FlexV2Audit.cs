/*
 * Holds one audit entry that can form a tree: each entry may point to a ParentAudit and keeps a
 * Children list. It also holds lists of FlexV2AuditField and FlexV2AuditDetail rows and a
 * DRARAVANOperator reference. The constructor starts all three lists empty, sets AuditArea to 0
 * and sets AdminLevel to 3.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2Audit
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual DateTime? AuditDateTime { get; set; }
        public virtual int AuditAction { get; set; }
        public virtual DateTime? DateCreated { get; set; }
        public virtual Guid? OperatorId { get; set; }
        public virtual string? OperatorName { get; set; }
        public virtual string? Source { get; set; }
        public virtual int? AdminLevel { get; set; }
        public virtual Guid? ParentAction { get; set; }
        public virtual int AuditArea { get; set; }
        public virtual string? CorrelationId { get; set; }
        public virtual IList<FlexV2AuditField>? Fields { get; set; }
        public virtual IList<FlexV2Audit>? Children { get; set; }
        public virtual FlexV2Audit? ParentAudit { get; set; }
        public virtual IList<FlexV2AuditDetail>? Details { get; set; }
        public virtual DRARAVANOperator? OperatorRecord { get; set; }

        public FlexV2Audit()
        {
            // AdminLevel is nullable, yet a new entry gets 3 rather than null.
            AdminLevel = 3;
            AuditArea = 0;
            Fields = new List<FlexV2AuditField>();
            Children = new List<FlexV2Audit>();
            Details = new List<FlexV2AuditDetail>();
        }
    }
}
