/*
 * Numbers the kinds of alarm notification, running without gaps from None at 0 to Addin at 10.
 */
using System.Reflection;

namespace Flex.API.Enumerations
{
    /// <summary>
    /// Alarm notification types
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum AlarmNotification
    {
        None = 0,
        Alarms = 1,
        Bumped = 2,
        Acknowledged = 3,
        Transferred = 4,
        ReturnToNormal = 5,
        Purge = 6,
        Remove = 7,
        Normal = 8,
        ClearAll = 9,
        Addin = 10
    }
}
