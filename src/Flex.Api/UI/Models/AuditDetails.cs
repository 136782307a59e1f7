/*
 * Carries one audit record with its tenant, a duration as text, detail and field lists, and
 * id–text pairs for child and task actions; both action lists start empty instead of null.
 */
using Flex.API.DataObjects;
using System;
using System.Collections.Generic;

namespace Flex.UI.Models
{
    public class AuditDetails
    {
        public API.DataObjects.Audit Audit { get; set; }

        public string TenantId { get; set; }

        public string AuditActionTimeSpan { get; set; }

        public List<(Guid, string)> AuditChildActions { get; set; } = new List<(Guid, string)>();

        public List<(Guid, string)> AuditTaskActions { get; set; } = new List<(Guid, string)>();

        public List<AuditDetail> Details { get; set; }

        public List<AuditField> Fields { get; set; }
    }
}
