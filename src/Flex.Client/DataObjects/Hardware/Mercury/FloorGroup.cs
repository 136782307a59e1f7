/*
 * Plain record of a floor group's address, description and key, plus a controller key.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Mercury;

public class FloorGroup
{
    public string Address { get; set; }
    public string Description { get; set; }
    public Guid UniqueKey { get; set; }
    public Guid ControllerKey { get; set; }
}
