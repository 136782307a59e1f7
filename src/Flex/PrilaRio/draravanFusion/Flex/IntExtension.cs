using System;
using Flex.API.Enumerations;
using Flex.Privileges;

namespace PrilaRio.draravanFusion.Flex
{
    /// <summary>
    /// Extension methods converting conventional types into draravanFusion types
    /// </summary>
    public static class IntExtension
    {
        //
        // Summary:
        //     Converts an int to a Flex.Privileges.UserRights enumeration.
        //
        // Parameters:
        //   self:
        //     The int that should be a Flex.Privileges.UserRights enumeration.
        //
        // Returns:
        //     The enumuration
        
        public static UserRights ToDirectCommandUserRight(this int self)
        {
            // Values outside 1 to 300 keep offset 0 and are cast as self - 1.
            int offset = 0;
            if(self.Between(1, 100, true))
            {
                // Inputs 1 to 100 map onto UserRights 442 to 541, for example 1 gives 1 + 442 - 1
                // = 442.
                offset = 442;
            }
            else if (self.Between(101, 300, true))
            {
                // Inputs 101 to 300 map onto UserRights 862 to 1061, for example 101 gives 101 +
                // 762 - 1 = 862.
                offset = 762;
            }
            return (UserRights)(self + offset - 1);
        }

        /// <summary>
        /// Codes are matched exactly, so a value with several flag bits set falls to the default
        /// Events.
        /// </summary>
        public static Notification ToDRARAVANNotification(this uint self) => self switch
        {
            0x00 => Notification.Reports,
            0x64 => Notification.UserLogOn,
            0x65 => Notification.UserLogOff,
            0x66 => Notification.SetGuardAway,
            0x67 => Notification.SetGuardPresent,
            0x68 => Notification.RefreshBrowsers,
            0x69 => Notification.TextMsg,
            0x6A => Notification.DriverOnline,
            0x6B => Notification.DriverOffline,
            0x6C => Notification.SiteOnline,
            0x6D => Notification.SiteOffline,
            0x6E => Notification.StationOnline,
            0x6F => Notification.StationOffline,
            0x70 => Notification.StartupLogon,
            0x01 => Notification.AlarmHandling,
            0x100 => Notification.ConntrollerComm,
            0x200 => Notification.SubControllerComm,
            0x400 => Notification.SystemMessage,
            0x0800 => Notification.TransG,
            0x20000 => Notification.TranRcvG,
            0x80000 => Notification.Masked,
            0x100000 => Notification.Armed,
            0x10000000 => Notification.TransD,
            0x20000000 => Notification.TranRcvD,
            0x80000000 => Notification.Events,
            0x80000001 => Notification.AddinNew,      //Addin Notifications
            0x80000002 => Notification.AddinMod,      //Addin Notifications
            0x80000003 => Notification.AddinState,    //Addin Notifications
            0x80000004 => Notification.AddinAlarm,    //Addin Notifications 
            0x80000005 => Notification.Other1,       //for custom/experimental
            0x80000006 => Notification.Other2,        //for custom/experimental
            0x80000007 => Notification.Other3,        //for custom/experimental
            0x80000008 => Notification.Other4,        //for custom/experimental
            0x80000009 => Notification.Other5,        //for custom/experimental
            _ => Notification.Events,

        };
        /// <summary>
        /// Exact match only; an unknown code or a combination of bits maps to Normal.
        /// </summary>
        public static AlarmNotification ToDRARAVANAlarmNotification(this uint self)
        {
            return self switch
            {
                // Al_Notify
                0x00000001 => AlarmNotification.Alarms,  //new Alarm
                0x00000004 => AlarmNotification.Bumped,  //Alarm has been bumped down
                0x00000008 => AlarmNotification.Acknowledged,  //Alarm has been acknowledged
                0x00000010 => AlarmNotification.Transferred,  //Alarm has been transfered to another operator
                0x00000020 => AlarmNotification.ReturnToNormal,  //Alarm has returned to normal
                0x00000040 => AlarmNotification.Purge,  //Alarm has move to the purged file
                0x00200000 => AlarmNotification.Remove,  //Alarm has been removed
                0x00400000 => AlarmNotification.Normal,  //Alarm has returned to normal but hasn't been removed, perfect for a sticky alarm
                                                         // System
                0x00800000 => AlarmNotification.ClearAll, //All alarm has been removed
                0x00800001 => AlarmNotification.Addin,     //Addin Alarms Updated
                _ => AlarmNotification.Normal,
            };
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for values above int.MaxValue, for example
        /// 0x80000000.
        /// </summary>
        public static int ToInt(this uint self) => Convert.ToInt32(self);
        public static bool ToBool(this uint self) => self != 0x00;
        public static bool ToBool(this int self) => self != 0x00;
    }
}
