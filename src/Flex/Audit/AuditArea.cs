using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Audit;

/// <summary>
/// Stored in FlexV2.Audits.AuditArea; the same values as the client's AuditHistory.AuditArea that
/// reads them back.
/// </summary>
[JsonConverter(typeof(DeclaredNameEnumConverter))]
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

    // The names the API's audited actions use, each standing for the area it belongs to.
    AccessLevel = AccessLevels,
    Cardholder = Personnel,
    CardholderGroup = Personnel,
    CardholderGroupMember = Personnel,
    Company = Personnel,
    DefaultCardholderAccessLevelGroup = AccessLevels,
    Global = Settings,
    InfoReadyServiceReports = InfoReadyReport,
    IntegrationInfoready = InfoReadyReport,
    MobileCredential = Credential,
    NotificationTemplate = Settings,
    OperatorSecurity = Operator,
    Operators = Operator,
    OtherLt = None,
    PersonnelCardholder = Personnel,
    PersonnelCredential = Credential,
    Tenant = Tenants,
    TraceHistory = InfoReadyReport,
    // The name the reports server audits its reports under.
    Report = InfoReadyReport,
    // The names the hardware part audits its actions under.
    AccessLevelGroup = AccessLevels,
    DeviceControl = Hardware,
    DirectCommand = Hardware,
    Event = Hardware,
    General = None,
    Groups = AccessLevels,
    TIM = Hardware,
    // The names the door vendors (Engage, Isonas, AXIS, ASSA) audit their actions under.
    Controller = Hardware,
    Devices = Hardware,
    Doors = Hardware,
    HardwareControllers = Hardware,
    Other = None,
    // The names Mercury audits its actions under.
    AccessLevelGroupItem = AccessLevels,
    Cards = Credential,
    Control = Hardware,
    Elevator = Hardware,
    HardwareMercury = Hardware,
    HardwareMercuryInputPointSoftwareTrace = InfoReadyReport,
    HardwareMercuryMonitorPointGroupSoftwareTrace = InfoReadyReport,
    Keycard = Credential,
    Logging = InfoReadyReport,
    Mercury = Hardware,
    OutputPoint = Hardware,
    QcMsrStep = Hardware,
    Remote = Hardware,
    TimeSchedules = Hardware,
    Traces = InfoReadyReport,
    // The name the UI audits its views of a cardholder's record under.
    Master = Personnel,
    // The name the KONE service audits its access level group items under.
    AccessLevelGroups = AccessLevels
}
