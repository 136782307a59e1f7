/*
 * Plain data holder pairing an access area's address and description with its controller key and
 * its own key.
 */
namespace Flex.Hardware.Mercury.DataObjects;

public class AccessArea
{
    #region Attributes

    public string Address { get; set; }
    public string Description { get; set; }

    #endregion

    #region Navigation Properties

    public Guid ControllerKey { get; set; }
    public Guid UniqueKey { get; set; }

    #endregion
}
