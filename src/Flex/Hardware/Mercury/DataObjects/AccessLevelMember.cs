namespace Flex.Hardware.Mercury.DataObjects;

/// <summary>
/// A door or elevator member of an access level; which kind it is comes from Elevator.
/// </summary>
public class AccessLevelMember
{
    #region Properties

    /// <summary>
    /// If the item is a door or elevator, ID matches Door_ID that is present on both Door and
    /// IOLinking dynamic objects, but it has an entirely different meaning in the IOLinking
    /// context (it is the hardware device ID that the door or elevator is attached to).
    /// </summary>
    public Guid ControllerKey { get; set; }
    /// <summary>
    /// This is the unique key associated with this Door (or Elevator) configuration.  The ID/unique key combination 
    /// identifies the device to Flex. This ID may not equal the ID on the actual device.
    /// Unavailable for insert and update queries
    /// </summary>
    public Guid DoorKey { get; set; }
    /// <summary>
    /// True when the item is an elevator, False if it is a door
    /// </summary>
    /// <remarks>
    /// When True elevator code applies, and Door is Null. When False Door code applies and Elevator is Null.
    /// Unavailable for insert and update queries
    /// </remarks>
    public bool? Elevator { get; set; }
    /// <summary>
    /// Name given to this access level
    /// </summary>
    public string? Description { get; set; }
    /// <summary>
    /// When attached to a door, it is the door reader. When attached to an elevator, it refers to the floor group.
    /// </summary>
    public int? FloorGroup { get; set; }
    /// <summary>
    /// This can be left NULL.  If set, it will override the rights mask found in PrivProcess. NOTE: set NULL in flex
    /// </summary>
    public Guid? TimeScheduleKey { get; set; }

    #endregion
}
