/*
 * Plain data holder for a macro entry: an Id, a Description and a HostBasedMacroType.
 */
using Flex.Client.DataObjects.Programming.Enumerations;

namespace Flex.Client.DataObjects.Programming
{
    public class HostBasedMacro
    {
        public string Description { get; set; }
        public HostBasedMacroType Type { get; set; }
        public int Id { get; set; }
    }
}
