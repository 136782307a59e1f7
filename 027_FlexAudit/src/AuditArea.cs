using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Audit;

/// <summary>
/// Stored in FlexV2.Audits.AuditArea; the same values as the client's AuditHistory.AuditArea that
/// reads them back.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[Flags]
public enum AuditArea
{
    None = 0,
    Credential = 1,
    Personnel = 1 << 1,
    Hardware = 1 << 2,
    InfoReadyReport = 1 << 3,
    Operator = 1 << 4,
    Settings = 1 << 5,
    Tenants = 1 << 6,
    AccessLevels = 1 << 7,
    // The name the reports server audits its reports under.
    Report = InfoReadyReport
}
