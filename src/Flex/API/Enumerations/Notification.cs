/*
 * Numbers the notification types from Reports at 0 to Other5 at 33, each one more than the last,
 * so no value is shared or skipped.
 */
using System.Reflection;

namespace Flex.API.Enumerations
{
    /// <summary>
    /// Notification types
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum Notification
    {
        Reports = 0,
        UserLogOn = 1,
        UserLogOff = 2,
        SetGuardAway = 3,
        SetGuardPresent = 4,
        RefreshBrowsers = 5,
        TextMsg = 6,
        DriverOnline = 7,
        DriverOffline = 8,
        SiteOnline = 9,
        SiteOffline = 10,
        StationOnline = 11,
        StationOffline = 12,
        StartupLogon = 13,
        AlarmHandling = 14,
        ConntrollerComm = 15,
        SubControllerComm = 16,
        SystemMessage = 17,

        /// <summary>
        /// The sequence continues from SystemMessage (17), and Other1 through Other5 take 29 to 33.
        /// </summary>
        TransG = 18,
        TranRcvG = 19,
        Masked = 20,
        Armed = 21,
        TransD = 22,
        TranRcvD = 23,
        Events = 24,
        AddinNew = 25,
        AddinMod = 26,
        AddinState = 27,
        AddinAlarm = 28,
        Other1 = 29,
        Other2 = 30,
        Other3 = 31,
        Other4 = 32,
        Other5 = 33
    } 
}
