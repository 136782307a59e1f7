/*
 * Groups door links and elevator links to access levels in one container.
 */
namespace Flex.Hardware.Mercury.DataObjects;

public class AccessLevelDoorsElevators
{
    #region Navigation Properties

    public List<AccessLevelDoor> AccessLevelDoors { get; set; }
    public List<AccessLevelElevator> AccessLevelElevators { get; set; }

    #endregion
}
