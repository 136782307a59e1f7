using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Audit;

/// <summary>
/// Stored in FlexV2.Audits.AuditAction; the same values as the client's AuditHistory.AuditAction
/// that reads them back.
/// </summary>
[JsonConverter(typeof(DeclaredNameEnumConverter))]
public enum AuditAction
{
    None = 0,
    Add = 1,
    Edit = 1 << 1,
    Delete = 1 << 2,
    Execute = 1 << 3,
    Retrieve = 1 << 4,

    // The names the API's audited actions use, each standing for the action it is.
    CardholderDeactivate = Edit,
    Create = Add,
    Export = Retrieve,
    Fetch = Retrieve,
    GetById = Retrieve,
    InfoReadServiceReportsTraceView = Retrieve,
    Insert = Add,
    List = Retrieve,
    Lookup = Retrieve,
    Read = Retrieve,
    Retreive = Retrieve,
    Show = Retrieve,
    Update = Edit,
    View = Retrieve,
    // The names the hardware part audits its actions under.
    CREATE = Add,
    Command = Execute,
    Edited = Edit,
    MODIFY = Edit,
    Other = None,
    READ = Retrieve,
    AccessLevelGroupCreate = Add,
    UPDATE = Edit,
    Unlock = Execute,
    // The names the door vendors (Engage, Isonas, AXIS, ASSA) audit their actions under.
    FactoryReset = Execute,
    Invoke = Execute,
    Modify = Edit,
    Remove = Delete,
    // The names Mercury audits its actions under.
    Change = Edit,
    Control = Execute,
    Download = Retrieve,
    Get = Retrieve,
    Open = Retrieve,
    Query = Retrieve,
    SelectOne = Retrieve,
    Set = Execute,
    Trace = Retrieve,
    TraceHistoryRetrieve = Retrieve
}

/// <summary>
/// The operator API's own names for its audited actions.
/// </summary>
public enum AuditOperatorAction
{
    Get = AuditAction.Retrieve,
    Add = AuditAction.Add,
    Edit = AuditAction.Edit
}
