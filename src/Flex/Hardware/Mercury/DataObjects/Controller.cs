/*
 * MinimalController carries a controller's identifying fields and the keys of its channel and
 * driver. Controller extends it with navigation lists of the attached sub-controllers, doors,
 * points and readers, plus its schedule set.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects.Enumerations;

namespace Flex.Hardware.Mercury.DataObjects;

public class MinimalController
{
    // mailbox_ip_addr
    public string Address { get; set; }

    // controller_channel_id
    public Guid ChannelKey { get; set; }

    // mailbox_type_id
    public ControllerType? ControllerType { get; set; }

    // description
    public string Description { get; set; }

    // driver_id
    public Guid DriverKey { get; set; }

    public Guid UniqueKey { get; set; }
}

public class Controller : MinimalController
{
    #region Navigation Properties

    /// <summary>
    /// A single set, not a list, unlike every other navigation property here.
    /// </summary>
    public TimeScheduleSet TimeScheduleSet { get; set; }
    public List<SubController> SubControllers { get; set; }
    public List<Door> Doors { get; set; }
    public List<MPG> MPGs { get; set; }
    public List<InputPoint> InputPoints { get; set; }
    public List<OutputPoint> OutputPoints { get; set; }
    public List<Reader> Readers { get; set; }

    #endregion
}
