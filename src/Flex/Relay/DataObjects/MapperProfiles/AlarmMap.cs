/*
 * Defines AutoMapper mappings that turn stored alarm rows and interop events into the relay's
 * Alarm object, and turn stored alarm rows into pending-alarm rows. The two static helpers
 * translate raw numeric codes into alarm status and notification enums, and the mapping lambdas
 * call them. The pending-alarm mapping reads four values from the mapping context's Items, so
 * every Map call for that pair must supply them.
 */
using System;
using Flex.EntityFrameworkCore;
using Flex.Relay.DataObjects.Enumerations;
using Flex.Relay.DataObjects.MapperProfiles.Converters;
using Flex.Relay.Helpers;
using Flex.Relay.Interop;
using AutoMapper;
using Flex.Common;
using Z.EntityFramework.Plus;
using Event = Flex.Relay.Interop.Event;
using AlarmStatus = Flex.Relay.DataObjects.Enumerations.AlarmStatus;

namespace Flex.Relay.DataObjects.MapperProfiles
{
	public class AlarmMap : Profile
	{
		/// <summary>
		/// Recognizes four whole codes directly, for example 17 gives Acknowledge. Any other code
		/// is decoded as a bit field by the helper flags type.
		/// </summary>
		public static AlarmStatus IntToAlarmStatus(int value)
		{
			var alarmStatus = AlarmStatus.Unknown;

			switch (value)
			{
				case 1:
					alarmStatus = AlarmStatus.Alarm;
					break;
				case 9:
					alarmStatus = AlarmStatus.Trouble;
					break;
				case 17:
					alarmStatus = AlarmStatus.Acknowledge;
					break;
				case 25:
					alarmStatus = AlarmStatus.Clear;
					break;
				default:
					// Convert.ToUInt16 throws OverflowException for negative values or values
					// above 65535, so only codes in that range reach the flags decoder.
					var flags = new Flex.Relay.Helpers.AlarmStatusFlags { Flags = Convert.ToUInt16(value) };
					alarmStatus = flags.Status;
					break;
			}

			return alarmStatus;
		}

		/// <summary>
		/// Codes 1 through 10 map one-to-one in order, so 5 gives ReturnToNormal. Zero and anything
		/// above 10 give None.
		/// </summary>
		public static AlarmNotification UintToAlarmNotification(uint value)
		{
			AlarmNotification alarmNotification;

			switch (value)
			{
				case 1:
					alarmNotification = AlarmNotification.Alarms;
					break;
				case 2:
					alarmNotification = AlarmNotification.Bumped;
					break;
				case 3:
					alarmNotification = AlarmNotification.Acknowledged;
					break;
				case 4:
					alarmNotification = AlarmNotification.Transferred;
					break;
				case 5:
					alarmNotification = AlarmNotification.ReturnToNormal;
					break;
				case 6:
					alarmNotification = AlarmNotification.Purge;
					break;
				case 7:
					alarmNotification = AlarmNotification.Remove;
					break;
				case 8:
					alarmNotification = AlarmNotification.Normal;
					break;
				case 9:
					alarmNotification = AlarmNotification.ClearAll;
					break;
				case 10:
					alarmNotification = AlarmNotification.Addin;
					break;
				default:
					alarmNotification = AlarmNotification.None;
					break;
			}

			return alarmNotification;
		}

		public AlarmMap()
		{
			// Lets any member whose source is the interop flags type be converted to AlarmStatus
			// by the custom converter.
			CreateMap<Flex.Relay.Interop.AlarmStatusFlags, AlarmStatus>().ConvertUsing<AlarmStatusConverter>();

			// Maps stored alarm rows, filling nullable columns with fallbacks: count, event index
			// and priority become 0, and a missing SSPDateTime becomes the current local time. A
			// missing DisplayCode is passed to the camera decoder as -1. Notification is always
			// None and hardware state Unknown because the row has no live state.
			CreateMap<Flex.EntityFrameworkCore.Alarm, Alarm>()
			.ForMember(p => p.Status, m=>m.MapFrom(p=>IntToAlarmStatus(p.AlarmStatus)))
			.ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.HdwAddress.Trim()))
			.ForMember(p => p.CameraId, m => m.MapFrom(p=> PackedAddress.DecodeCameraNumber((long)p.DisplayCode.GetValueOrDefault(-1))))
			.ForMember(p => p.UniqueId, m => m.MapFrom(p => p.AlarmID))
			.ForMember(p => p.Count, m => m.MapFrom(p => p.AlarmCount.GetValueOrDefault(0)))
			.ForMember(p => p.EventDescriptionId, m=>m.MapFrom(p=>p.EventTypeIndex.GetValueOrDefault(0)))
			.ForMember(p => p.HardwareDescription, m=>m.MapFrom(p=>p.Description))
			.ForMember(p => p.HardwareState, m=>m.MapFrom(p=>HardwareState.Unknown))
			.ForMember(p=>p.HardwareUniqueKey, m=>m.MapFrom(p=>p.HdwUniqueKey))
			.ForMember(p => p.Notification, m=>m.MapFrom(p => AlarmNotification.None))
			.ForMember(p => p.Priority, m=>m.MapFrom(p => p.AlarmPriority.GetValueOrDefault(0)))
			.ForMember(p => p.Transaction, m=>m.MapFrom(p=> p.SSPDateTime.GetValueOrDefault(DateTime.Now)))
			.ForMember(p => p.HardwareType, m=>m.Ignore())
			.ForMember(p => p.CardholderKey, m=>m.MapFrom(p =>p.Personnel.UniqueKey))
			;

			// Maps live interop events. Count is fixed at 0, and status comes from the header
			// mask.
			CreateMap<Interop.Event, Alarm>()
				.ForMember(p => p.UniqueId, m => m.MapFrom(p => p.AlarmId))
				.ForMember(p => p.CardholderKey, m => m.Ignore())
				.ForMember(p => p.CameraId, m => m.MapFrom((source, target, dest) => { return source.CameraId != -1 && source.CameraId != 0 ? ((source.CameraId >> 10) & 0x07FF) : -1; }))
				.ForMember(p => p.UniqueId, m=>m.MapFrom(p=>p.AlarmId))
				.ForMember(p => p.Count, m=>m.MapFrom(p=>0))
				.ForMember(p => p.EventDescriptionId, m=>m.MapFrom(p=>p.EventIndex))
				.ForMember(p => p.HardwareAddress, m=>m.MapFrom(p=>p.HardwareAddress))
				.ForMember(p => p.HardwareDescription, m=>m.MapFrom(p=>p.HardwareDescription))
				.ForMember(p => p.HardwareState, m=>m.MapFrom(p=>HardwareState.Unknown))
				.ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HardwareUniqueKey))
				.ForMember(p => p.Priority, m=>m.MapFrom(p=>p.AlarmDisplay.Priority))
				.ForMember(p => p.Transaction, m=>m.MapFrom(p=>p.Header.Trans))
				.ForMember(p => p.Notification, m=>m.MapFrom(p=> UintToAlarmNotification(p.AlarmNotifyType)))
				.ForMember(p => p.Status, m=>m.MapFrom(p=>p.Header.Mask))
				.ForMember(p => p.CardholderKey, m=>m.MapFrom(p=>p.CardholderKey))
				.ForMember(p => p.HardwareType, m=>m.MapFrom(p=>p.HardwareType))
			;
			
			// Builds a pending-alarm row from a stored alarm. StationID and Status are always 0.
			CreateMap<Flex.EntityFrameworkCore.Alarm, Flex.EntityFrameworkCore.DRARAVANPendingAlarm>()
				.ForMember(p=>p.AlarmID, m => m.MapFrom(p=>p.AlarmID))
				.ForMember(p=>p.PackedAddress, m => m.MapFrom(p=>p.PackedAddress))
				.ForMember(p=>p.SrcSystem, m => m.MapFrom(p=>p.SrcSystem))
				.ForMember(p=>p.HdwAddress, m => m.MapFrom(p=>p.HdwAddress.Max(20)))
				.ForMember(p=>p.StationID, m => m.MapFrom(p=> 0))
				.ForMember(p=>p.AcknowledgeDate, m => m.MapFrom((source, target, dest) => 
				{
					// An acknowledge time at or before the shared default date counts as unset and
					// is replaced by the current time.
					return (source.AckDateTime <= Flex.Common.Globals.DefaultDateTime ? DateTime.Now : source.AckDateTime);
				}))
				.ForMember(p=>p.Status, m => m.MapFrom(p=> 0))
				.ForMember(p=>p.DispatchText , m => m.MapFrom((source, target, dest, context) => context.Items["DispatchText"]))
				.ForMember(p=>p.AlarmFlag , m => m.MapFrom((source, target, dest, context) => (int)context.Items["PendingAlarm"]))
				.ForMember(p=>p.StationName , m => m.MapFrom((source, target, dest, context) => context.Items["StationName"]))
				.ForMember(p=>p.UserName , m => m.MapFrom((source, target, dest, context) => context.Items["UserName"]))
			;
		}
	}
}
