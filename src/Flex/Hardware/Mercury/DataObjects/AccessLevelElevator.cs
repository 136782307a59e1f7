/*
 * Elevator version of the door link: it ties one Elevator to an access level and a time schedule
 * by key, and carries a floor group description in place of a schedule description.
 */
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Mercury.DataObjects;

public class AccessLevelElevator
{
    #region Navigation Properties

    public Elevator Elevator { get; set; }
    public Guid AccessLevelDescriptionKey { get; set; }
    public string AccessLevelDescription { get; set; }
    public Guid TimeScheduleKey { get; set; }
    public string FloorGroupDescription { get; set; }

    #endregion

    /// <summary>
    /// This is for reader or keypad modes
    /// </summary>
    public SourceSystem SourceSystem { get; set; }
}
