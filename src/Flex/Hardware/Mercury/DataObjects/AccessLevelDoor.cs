/*
 * Data holder that links one Door to an access level and to a time schedule, each referenced by a
 * key plus its description text.
 */
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Mercury.DataObjects;

public class AccessLevelDoor
{
    #region Navigation Properties

    public Door Door { get; set; }
    public Guid AccessLevelDescriptionKey { get; set; }
    public string AccessLevelDescription { get; set; }
    public Guid TimeScheduleKey { get; set; }
    /// <summary>
    /// Only the schedule description may be null; the access level description may not.
    /// </summary>
    public string? TimeScheduleDescription { get; set; }

    #endregion

    /// <summary>
    /// This is for reader or keypad modes
    /// </summary>
    public SourceSystem SourceSystem { get; set; }
}
