/*
 * Numbers the door types from Normal at 0 to Other at 7, with no gaps between them.
 */
using System.Reflection;

namespace Flex.API.Enumerations
{
    /// <summary>
    /// Types of doors
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum DoorType
    { 
        Normal = 0,
        Muster = 1,
        AutoActivate = 2,
        AutoDeactivate = 3,
        TimeIn = 4,
        TimeOut = 5,
        InfoReader = 6,
        Other = 7
    }
}
