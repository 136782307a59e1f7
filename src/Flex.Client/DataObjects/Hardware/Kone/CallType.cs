/*
 * Plain record pairing a call type's description with its unique key.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Kone;

public class CallType
{
    public string Description { get; set; }
    public Guid UniqueKey { get; set; }
}
