/*
 * Plain record of a floor group's address, description and unique key.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.ThyssenKrupp;

public class FloorGroup
{
    public string Address { get; set; }
    public string Description { get; set; }
    public Guid UniqueKey { get; set; }

}
