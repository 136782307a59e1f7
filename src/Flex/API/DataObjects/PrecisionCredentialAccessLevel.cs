/*
 * Holds one keycard's link to a precision access level: keys for the level, controller, credential
 * and keycard, the site and controller numbers, the tenant, and an optional temporary upgrade made
 * of a flag, a date and a duration.
 */
using System;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects;

/// <summary>
/// Associates a keycard with a precision access level
/// </summary>
public class PrecisionCredentialAccessLevel
{
    /// <summary>
    /// AccessLevelType is a public field, not a property, and unlike most members here it is not
    /// virtual, so it cannot be overridden.
    /// </summary>
    public AccessLevelType AccessLevelType;
    public virtual Guid PALUniqueKey { get; set; }
    public virtual int Site { get; set; }
    public virtual int Controller { get; set; }
    public virtual Guid UniqueKey { get; set; }
    public virtual int TenantId { get; set; }
    public virtual int AccessLevel { get; set; }
    public virtual bool PrecisionAccess { get; set; }
    public virtual bool? TemporaryUpgrade { get; set; }
    public virtual DateTime? UpgradeDate { get; set; }
    public virtual int? UpgradeDuration { get; set; }
    public int DoorId { get; set; }
    public virtual string Description { get; set; }
    public int SecurityLevel { get; set; }
    public string Address { get; set; }
    public int TimeScheduleId { get; set; }
    public virtual Guid ControllerKey { get; set; }
    public virtual Guid CredentialKey { get; set; }
    public EntityFrameworkCore.Keycard KeyCard { get; set; }
}
