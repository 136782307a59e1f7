/*
 * A plain property bag with no logic. Columns that may be empty map to nullable types, while the
 * transaction, source system, site, elevator and tenant IDs map to non-nullable types.
 */
using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_TraceHistory(profile): a transaction with the
/// cardholder, credential and hardware it concerns.
/// </summary>
public class TraceHistory
{
    public virtual int TransactionsId { get; set; }

    public virtual DateTime? EventDateTime { get; set; }

    public virtual DateTime? PanelTime { get; set; }

    public virtual int? EventTypeIndex { get; set; }

    public virtual string TransactionDescription { get; set; }

    public virtual string TransactionData { get; set; }

    public virtual int SrcSystem { get; set; }

    public virtual int Site { get; set; }

    public virtual int? PointType { get; set; }

    public virtual int ElevatorID { get; set; }

    public virtual string HardwareAddress { get; set; }

    public virtual decimal? PackedAddress { get; set; }

    public virtual Guid? HardwareUniqueKey { get; set; }

    public virtual string HardwareDescription { get; set; }

    public virtual string AddressDescription { get; set; }

    public virtual Guid? ControllerKey { get; set; }

    public virtual Guid? SubcontrollerKey { get; set; }

    public virtual int? CameraID { get; set; }

    public virtual int TenantID { get; set; }

    public virtual int? UserID { get; set; }

    /// <summary>
    /// PersonnelKey and CredentialKey are nullable, so rows for transactions with no cardholder or
    /// credential can leave them empty.
    /// </summary>
    public virtual Guid? PersonnelKey { get; set; }

    public virtual string LastName { get; set; }

    public virtual string FirstName { get; set; }

    public virtual string SSN { get; set; }

    public virtual int? EmpID { get; set; }

    public virtual Guid? CredentialKey { get; set; }

    /// <summary>
    /// KeyNumber is a decimal here, but the command helpers take card numbers as ulong?, so a value
    /// read from this row must be converted before it is passed to them.
    /// </summary>
    public virtual decimal? KeyNumber { get; set; }

    public virtual int? FacilityCode { get; set; }

    public virtual int? CardFlags { get; set; }
}
