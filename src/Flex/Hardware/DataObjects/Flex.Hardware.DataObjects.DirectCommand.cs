/*
 * Describes a direct command by key, name and category, along with its password requirement mode.
 */
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.DataObjects
{
    public class DirectCommand
    {
        public System.Guid UniqueKey { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public PasswordMode RequirePassword { get; set; }
    }
}
