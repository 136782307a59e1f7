/*
 * Holds one audit record with its tenant id, an action time-span string, child and task actions as
 * key/text pairs, and lists of audit details and fields.
 */
using System;
using System.Collections.Generic;
using Flex.API.DataObjects;

namespace Flex.UI.DataObjects
{
	public class AuditDetails
	{
		public API.DataObjects.Audit Audit { get; set; }
		public string TenantId { get; set; }
		public string AuditActionTimeSpan { get; set; }
		public List<(Guid, string)> AuditChildActions { get; set; }
		public List<(Guid, string)> AuditTaskActions { get; set; }
		public List<AuditDetail> Details { get; set; }

		public List<AuditField> Fields { get; set; }
	}
}
