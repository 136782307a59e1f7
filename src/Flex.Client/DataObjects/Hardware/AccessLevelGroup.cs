/*
 * Defines client-side shapes for access level groups: a creation payload with a factory that seeds
 * its key and defaults, an editable group, a flat add-item entry, and an editable available-item
 * record. The editable classes get NotifyOfPropertyChange and EditState from EditableObject. Each
 * notifying setter returns early on an unchanged value, so notifications fire only on a real
 * change. Serializer attributes decide which members reach JSON.
 */
using Flex.ChangeTracking;
using Flex.Client.DataObjects.Hardware.Enumerations;
using Flex.Shared.DataObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Client.DataObjects.Hardware;
/// <summary>
/// Payload for a new group. Unlike AccessLevelGroup it has no change tracking, and Items starts as
/// an empty array so callers can enumerate it without a null check.
/// </summary>
public class CreateAccessLevelGroup
{
    #region Class Properties

    public Guid UniqueKey { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public bool? DisableActivationPeriod { get; set; }
    public DateTime? Activation { get; set; }
    public DateTime? Deactivation { get; set; }
    public Guid DefaultTimeSchedule { get; set; }
    public Escort Escort { get; set; }
    public SecurityLevel SecurityLevel { get; set; }
    public IEnumerable<AccessLevelGroupAddItem> Items { get; set; } = Array.Empty<AccessLevelGroupAddItem>();

    #endregion

    #region Create

    /// <summary>
    /// Builds a payload with a freshly generated key, the caller's security level and Escort set to
    /// NotAnEscort. Every other property keeps its default, so Name, Description, both dates and
    /// the activation flag stay null and Items stays empty.
    /// </summary>
    public static CreateAccessLevelGroup Create(SecurityLevel securityLevel)
    {
        var key = Guid.NewGuid();

        CreateAccessLevelGroup item = new()
        {
            UniqueKey = key,
            Escort = Escort.NotAnEscort,
            SecurityLevel = securityLevel
        };

        return item;
    }

    #endregion
}
/// <summary>
/// The notifying setters keep their values in the private fields below. CanAssign, GroupType,
/// UniqueKey and Items are plain auto-properties and change without any notification.
/// </summary>
public class AccessLevelGroup : EditableObject<AccessLevelGroup>
{
    #region Properties
    private DateTime? _deactivation;
    private DateTime? _activation;
    private Escort? _escort;
    private Guid _defaultTimeSchedule;
    private SecurityLevel _securityLevel;
    private string? _name;
    private string? _description;

    public virtual bool? CanAssign { get; set; }

    public virtual string? Description
    {
        get { return _description; }
        set
        {
            if (_description == value) return;

            _description = value;

            NotifyOfPropertyChange(() => Description);
        }
    }

    /// <summary>
    /// Newtonsoft writes and reads this enum by member name instead of by its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public virtual AccessLevelType GroupType { get; set; }

    public virtual string? Name
    {
        get { return _name; }
        set
        {
            if (_name == value) return;

            _name = value;

            NotifyOfPropertyChange(() => Name);
        }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public virtual SecurityLevel SecurityLevel
    {
        get { return _securityLevel; }
        set
        {
            if (_securityLevel == value) return;

            _securityLevel = value;

            NotifyOfPropertyChange(() => SecurityLevel);
        }
    }

    public virtual Guid UniqueKey { get; set; }

    public virtual Guid DefaultTimeSchedule
    {
        get { return _defaultTimeSchedule; }
        set
        {
            if (_defaultTimeSchedule == value) return;

            _defaultTimeSchedule = value;

            NotifyOfPropertyChange(() => DefaultTimeSchedule);
        }
    }

    /// <summary>
    /// Nullable here, unlike the non-nullable Escort on CreateAccessLevelGroup, so a group can hold
    /// no escort value at all.
    /// </summary>
    public Escort? Escort
    {
        get { return _escort; }
        set
        {
            if (_escort == value) return;

            _escort = value;

            NotifyOfPropertyChange(() => Escort);
        }
    }

    public DateTime? Activation
    {
        get { return _activation; }
        set
        {
            if (_activation == value) return;

            _activation = value;

            NotifyOfPropertyChange(() => Activation);
        }
    }

    public DateTime? Deactivation
    {
        get { return _deactivation; }
        set
        {
            if (_deactivation == value) return;

            _deactivation = value;

            NotifyOfPropertyChange(() => Deactivation);
        }
    }

    public IEnumerable<AccessLevelGroupItem>? Items { get; set; }

    /// <summary>
    /// Json.NET calls a method named ShouldSerialize plus the property name to decide whether to
    /// write that property. Items is therefore left out of the JSON only while the group's
    /// EditState is New.
    /// </summary>
    public bool ShouldSerializeItems()
    {
        return EditState != EditState.New;
    }

    #endregion
}

/// <summary>
/// One entry of CreateAccessLevelGroup.Items, pairing an item key with optional time schedule and
/// floor group keys.
/// </summary>
public class AccessLevelGroupAddItem
{
    public Guid UniqueKey { get; set; }
    public Guid? TimeScheduleKey { get; set; }
    public Guid? FloorGroupKey { get; set; }
}
/// <summary>
/// Members marked with both JsonIgnore attributes are skipped by System.Text.Json and Newtonsoft
/// alike, so they never travel in JSON.
/// </summary>
public class AccessLevelGroupAvailableItem : EditableObject<AccessLevelGroupAvailableItem>
{
    #region Private Properties

    private Guid? _timeScheduleSetKey;
    private Guid? _timeScheduleKey;
    private Guid? _floorGroupKey;
    private EditState _state;
    private bool _isDefault;

    #endregion

    #region Properties

    public virtual string? Type { get; set; }
    public Guid UniqueKey { get; set; }
    public string? Description { get; set; }
    public string? Address { get; set; }
    public Guid? ParentKey { get; set; }
    public string? ParentAddress { get; set; }
    public string? ParentDescription { get; set; }
    public Guid? TimeScheduleSetKey { get { return _timeScheduleSetKey; }
        set
        {
            if (_timeScheduleSetKey == value) return;

            _timeScheduleSetKey = value;

            NotifyOfPropertyChange(() => TimeScheduleSetKey);
        }
    }

    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public Guid? TimeScheduleKey { get { return _timeScheduleKey; }
        set
        {
            if (_timeScheduleKey == value) return;

            _timeScheduleKey = value;

            NotifyOfPropertyChange(() => TimeScheduleKey);
        }
    }

    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public Guid? FloorGroupKey { get { return _floorGroupKey; }
        set
        {
            if (_floorGroupKey == value) return;

            _floorGroupKey = value;

            NotifyOfPropertyChange(() => FloorGroupKey);
        }
    }

    public bool? CanAssign { get; set; }
    public SecurityLevel SecurityLevel { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public EditState State
    {
        get { return _state; }
        set
        {
            if (_state == value) return;

            _state = value;

            NotifyOfPropertyChange(() => State);
        }
    }

    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsAssigned { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsDefault
    {
        get { return _isDefault; }
        set
        {
            if (value == _isDefault) return;

            _isDefault = value;

            NotifyOfPropertyChange(() => IsDefault);
        }
    }

    /// <summary>
    /// Type is compared as an exact, case-sensitive string, so a value with other casing or spacing
    /// is not recognized.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsKoneElevator => Type == "12:Kiosk";
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsMercuryElevator => Type == "0:Elevator";
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsTkeElevator => Type == "10:Kiosk";
    /// <summary>
    /// True when Type matches any of the three exact strings above. For example, Type "10:Kiosk"
    /// gives true, while "0:Elevators" gives false because only the full string is compared.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public bool IsAnyElevator => this.IsMercuryElevator || this.IsTkeElevator || this.IsKoneElevator;

    /// <summary>
    /// Starts as an empty dictionary, so reading it never meets null unless a caller assigns null.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    [JsonExtensionData]
    public Dictionary<string, Newtonsoft.Json.Linq.JToken?> AdditionalData { get; set; } = new();

    #endregion

}
