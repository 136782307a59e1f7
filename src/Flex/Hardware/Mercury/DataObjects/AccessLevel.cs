using System.ComponentModel;
using Flex.API.DataObjects.Enumerations;
using Flex.Privileges.Enumerators;

namespace Flex.Hardware.Mercury.DataObjects;

/// <summary>
/// Access level settings for one controller, where Site and Controller give its hardware numbering.
/// </summary>
public class AccessLevel
{
    public virtual int Level { get; set; }

    public virtual DateTime? Activation { get; set; }

    public virtual int Controller { get; set; }

    public virtual DateTime? Deactivation { get; set; }

    /// <summary>
    /// The floor value to be used by an access level when no discrimination is used (no floor group selected).
    /// </summary>
    public virtual int DefaultFloor { get; set; }

    /// <summary>
    /// The time value to be used by an access level when no discrimination is used (no floor group selected).
    /// </summary>
    public virtual int DefaultTime { get; set; }

    public virtual string? Description { get; set; }

    /// <summary>
    /// 3 is set if linked elevators. Auto set by Flex.  Read only
    /// </summary>
    public virtual int? EscortCode { get; set; }

    /// <summary>
    /// A null value here means no id has been given to the level.
    /// </summary>
    public virtual int? AccessLevelId { get; set; }

    public virtual int? LevelStatus { get; set; }

    /// <summary>
    /// 0 is General Purpose, 1 is the Area type(w/ Door Limit of 20). Read only
    /// </summary>
    public virtual AccessLevelType LevelType { get; set; }

    public virtual int? RightsMask { get; set; }

    public virtual SecurityLevel SecurityLevel { get; set; }

    public virtual int Site { get; set; }

    public virtual Guid? UniqueKey { get; set; }

    /// <summary>
    /// These flags choose whether the default floor and time apply to all members of the level.
    /// </summary>
    public virtual bool UseFloorForAll { get; set; }

    [Description("I have no clue what this is for")]
    public virtual bool UseTimeForAll { get; set; }

    #region Navigation Properties

    /// <summary>
    /// The key of the controller that owns this level, which is separate from the numeric
    /// Controller field.
    /// </summary>
    public Guid ControllerKey { get; set; }
    #endregion
}
