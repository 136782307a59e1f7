/*
 * Builds the AutoMapper maps that turn stored alarm rows into the live Alarm object and into a
 * pending-alarm row, plus two static code converters. The two live-alarm maps share most rules and
 * differ only in where the hardware type and cardholder key come from, and in the trailing
 * IgnoreNullValues call on the second. The pending-alarm map reads four values from the mapping
 * context's Items, so a caller must supply DispatchText, PendingAlarm, StationName and UserName on
 * each Map call. Both live maps turn the stored status code into AlarmStatus through
 * IntToAlarmStatus.
 */
using System;
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Helpers;
using AlarmStatus = Flex.Hardware.DataObjects.Enumerations.AlarmStatus;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
    /// <summary>
    /// Maps both stored alarm shapes to the live alarm, and the stored alarm to a pending-alarm
    /// row.
    /// </summary>
    public class AlarmMap : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the profile is added to a configuration, and the
        /// maps below take effect from then on.
        /// </summary>
        public AlarmMap()
        {
            // A null DisplayCode becomes -1 before camera decoding, and null counts, priorities
            // and event indices become 0. A missing SSPDateTime takes the local time at the moment
            // of mapping. Notification is always None and HardwareType is left unset, while the
            // cardholder key comes through the Personnel navigation.
            CreateMap<Flex.EntityFrameworkCore.Alarm, DataObjects.Alarm>()
                .ForMember(p => p.Status, m => m.MapFrom(p => IntToAlarmStatus(p.AlarmStatus)))
                .ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.HdwAddress.Trim()))
                .ForMember(p => p.CameraId, m => m.MapFrom(p => PackedAddress.DecodeCameraNumber(p.DisplayCode ?? -1)))
                .ForMember(p => p.UniqueId, m => m.MapFrom(p => p.AlarmID))
                .ForMember(p => p.Count, m => m.MapFrom(p => p.AlarmCount ?? 0))
                .ForMember(p => p.EventDescriptionId, m => m.MapFrom(p => p.EventTypeIndex ?? 0))
                .ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HdwUniqueKey))
                .ForMember(p => p.Notification, m => m.MapFrom(p => AlarmNotification.None))
                .ForMember(p => p.Priority, m => m.MapFrom(p => p.AlarmPriority ?? 0))
                .ForMember(p => p.Transaction, m => m.MapFrom(p => p.SSPDateTime ?? DateTime.Now))
                .ForMember(p => p.HardwareType, m => m.Ignore())
                .ForMember(p => p.CardholderKey, m => m.MapFrom(p => p.Personnel.UniqueKey));
            // Same rules as the map above, except that HardwareType is copied from Type and the
            // cardholder key comes straight from the PersonnelKey column, with no navigation
            // involved.
            CreateMap<FlexV2Alarm, DataObjects.Alarm>()
                .ForMember(p => p.Status, m => m.MapFrom(p => IntToAlarmStatus(p.AlarmStatus)))
                .ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.HdwAddress.Trim()))
                .ForMember(p => p.CameraId, m => m.MapFrom(p => PackedAddress.DecodeCameraNumber(p.DisplayCode ?? -1)))
                .ForMember(p => p.UniqueId, m => m.MapFrom(p => p.AlarmID))
                .ForMember(p => p.Count, m => m.MapFrom(p => p.AlarmCount ?? 0))
                .ForMember(p => p.EventDescriptionId, m => m.MapFrom(p => p.EventTypeIndex ?? 0))
                .ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HdwUniqueKey))
                .ForMember(p => p.Notification, m => m.MapFrom(p => AlarmNotification.None))
                .ForMember(p => p.Priority, m => m.MapFrom(p => p.AlarmPriority ?? 0))
                .ForMember(p => p.Transaction, m => m.MapFrom(p => p.SSPDateTime ?? DateTime.Now))
                .ForMember(p => p.HardwareType, m => m.MapFrom(p => p.Type))
                .ForMember(p => p.CardholderKey, m => m.MapFrom(p => p.PersonnelKey))
                .IgnoreNullValues();

            // StationID and Status are always 0. An acknowledge time on or before 1 January 1900
            // is replaced with the local time, and the cutoff is inclusive, so exactly midnight on
            // that day is also replaced. The last four members read the context Items by key, so a
            // missing key makes the mapping fail, and PendingAlarm must hold a value that unboxes
            // to int.
            CreateMap<Flex.EntityFrameworkCore.Alarm, DRARAVANPendingAlarm>()
                .ForMember(p => p.AlarmID, m => m.MapFrom(p => p.AlarmID))
                .ForMember(p => p.PackedAddress, m => m.MapFrom(p => p.PackedAddress))
                .ForMember(p => p.SrcSystem, m => m.MapFrom(p => p.SrcSystem))
                .ForMember(p => p.HdwAddress, m => m.MapFrom(p => p.HdwAddress.Max(20)))
                .ForMember(p => p.StationID, m => m.MapFrom(p => 0))
                .ForMember(p => p.AcknowledgeDate, m => m.MapFrom((source, target, dest) => source.AckDateTime <= new DateTime(1900,1,1) ? DateTime.Now : source.AckDateTime))
                .ForMember(p => p.Status, m => m.MapFrom(p => 0))
                .ForMember(p => p.DispatchText, m => m.MapFrom((source, target, dest, context) => { return context.Items["DispatchText"]; }))
                .ForMember(p => p.AlarmFlag, m => m.MapFrom((source, target, dest, context) => { return (int)context.Items["PendingAlarm"]; }))
                .ForMember(p => p.StationName, m => m.MapFrom((source, target, dest, context) => { return context.Items["StationName"]; }))
                .ForMember(p => p.UserName, m => m.MapFrom((source, target, dest, context) => { return context.Items["UserName"]; }));
        }

        /// <summary>
        /// Turns a stored alarm status code into AlarmStatus. Four exact codes map directly and any
        /// other goes through AlarmStatusFlags. For example, 17 gives Acknowledge, while 3 is
        /// placed in the flags as 3 and their Status property decides the result.
        /// </summary>
        public static AlarmStatus IntToAlarmStatus(int value)
        {
            // Unknown is the starting value, but every code reaches a case or the default, so the
            // result always comes from one of those branches.
            AlarmStatus retValue = AlarmStatus.Unknown;
            // The exact codes are tested first, so 1, 9, 17 and 25 are never decoded as flag bits.
            switch (value)
            {
                case 1: // in alarm
                    retValue = AlarmStatus.Alarm;
                    break;
                case 9: // cleared
                    retValue = AlarmStatus.ReturnToNormal;
                    break;
                case 17:
                    retValue = AlarmStatus.Acknowledge;
                    break;
                case 25:
                    retValue = AlarmStatus.PendingClear;
                    break;
                default:
                    // Any other code is read as packed status bits. Convert.ToUInt16 throws
                    // OverflowException for negative values or values above 65535, so such codes
                    // fail here and do not fall back to Unknown.
                    AlarmStatusFlags flags = new AlarmStatusFlags() { Flags = Convert.ToUInt16(value) };
                    retValue = flags.Status;
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Codes 1 through 10 name a notification kind. Zero and anything above 10 give None.
        /// </summary>
        public static AlarmNotification UintToAlarmNotification(uint value)
        {
            // No initial value is needed: every case and the default assign it, and the language
            // checks this before the return is allowed.
            AlarmNotification retValue;
            switch (value)
            {
                case 1:
                    retValue = AlarmNotification.Alarms;
                    break;
                case 2:
                    retValue = AlarmNotification.Bumped;
                    break;
                case 3:
                    retValue = AlarmNotification.Acknowledged;
                    break;
                case 4:
                    retValue = AlarmNotification.Transferred;
                    break;
                case 5:
                    retValue = AlarmNotification.ReturnToNormal;
                    break;
                case 6:
                    retValue = AlarmNotification.Purge;
                    break;
                case 7:
                    retValue = AlarmNotification.Remove;
                    break;
                case 8:
                    retValue = AlarmNotification.Normal;
                    break;
                case 9:
                    retValue = AlarmNotification.ClearAll;
                    break;
                case 10:
                    retValue = AlarmNotification.Addin;
                    break;
                // Because the parameter is unsigned there are no negative codes, so only 0, 11 and
                // anything larger end here.
                default:
                    retValue = AlarmNotification.None;
                    break;
            }
            return retValue;
        }
    }
}
