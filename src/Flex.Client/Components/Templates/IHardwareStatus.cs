/*
 * Contract for objects that expose a readable and settable hardware Status.
 */
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.Components.Templates;

public interface IHardwareStatus
{
   Status HardwareStatus { get; set; }
}
