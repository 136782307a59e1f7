/*
 * Serializable audit entry. It records when an action happened, which operator took it and at what
 * admin level, and the source. It also holds a parent action Guid and a list of child Guids.
 * Detail and field counts are held as plain integers that the setters do not check.
 */
using System;
using System.Collections.Generic;
using Flex.Audit;

namespace Flex.API.DataObjects
{
    [Serializable]
    public class Audit
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual DateTime? AuditDateTime { get; set; }
        public virtual AuditAction AuditAction { get; set; }
        public virtual string Action { get; set; }
        public virtual string OperatorName { get; set; }
        public virtual int? AdminLevel { get; set; }
        public virtual string Source { get; set; }
        public virtual Guid ParentAction { get; set; }
        public virtual List<Guid> ChildActions { get; set; }
        public virtual DateTime? DateCreated { get; set; }
        public virtual Guid OperatorId { get; set; }
        public virtual int DetailCount { get; set; }
        public virtual int FieldCount { get; set; }
    }
}
