using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Audit;

/// <summary>
/// Stored in FlexV2.Audits.AuditAction; the same values as the client's AuditHistory.AuditAction
/// that reads them back.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AuditAction
{
    None = 0,
    Add = 1,
    Edit = 1 << 1,
    Delete = 1 << 2,
    Execute = 1 << 3,
    Retrieve = 1 << 4,
    // The name the controllers audit reads under.
    Read = Retrieve,
}
