/*
 * Sets up three AutoMapper mappings. Two turn differently shaped transaction rows into the same
 * Event type, and one reshapes a SendEvent into an InteropSendEvent. The profile does nothing
 * until AutoMapper loads it into a configuration, and callers then map through that configuration.
 * Both Event maps use the same fallback values and the same address trimming.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
	public class EventMap : Profile
	{
		/// <summary>
		/// AutoMapper reads the maps declared in this constructor when the profile is added to a
		/// configuration.
		/// </summary>
		public EventMap()
		{
			// A null FacilityCode becomes 0 and a null EventTypeIndex becomes -1, so a row with no
			// event type gets EventDescriptionId -1. HdwAddr is trimmed, so " 3 " becomes "3".
			// HardwareType is left unset, and CardholderKey comes from the linked Personnel
			// record.
			CreateMap<Transaction, Event>()
				.ForMember(p => p.Transaction, m => m.MapFrom(p => p.EventDateTime))
				.ForMember(p => p.Panel, m => m.MapFrom(p => p.PanelTime))
				.ForMember(p => p.CardholderKey, m => m.MapFrom(p => p.Personnel.UniqueKey))
				.ForMember(p => p.UniqueId, m => m.MapFrom(p => p.TransID))
				.ForMember(p => p.TransactionData, m => m.MapFrom(p => p.TransactionData))
				.ForMember(p => p.CameraId, m => m.MapFrom(p => p.CameraID))
				.ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode.GetValueOrDefault(0)))
				.ForMember(p => p.CardNumber, m => m.MapFrom(p => p.KeyNumber))
				.ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
				.ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
				.ForMember(p => p.EventDescriptionId, m => m.MapFrom(p => p.EventTypeIndex.GetValueOrDefault(-1)))
				.ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
				.ForMember(p => p.GSACredential, m => m.MapFrom(p => p.LargeCard))
				.ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.HdwAddr.Trim()))
				.ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.HardwareDescription))
				.ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HdwUniqueKey))
				.ForMember(p => p.HardwareType, m => m.Ignore())
				.IgnoreNullValues();

			// Renames fields to the interop shape: EventDateTime takes Transaction, EventIndex
			// takes EventDescriptionId, and Address takes HardwareAddress. Target members not
			// listed here fall to AutoMapper's matching by name.
			CreateMap<SendEvent, InteropSendEvent>()
				.ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.HardwareDescription))
				.ForMember(p => p.HardwareKey, m => m.MapFrom(p => p.HardwareUniqueKey))
				.ForMember(p => p.TransactionData, m => m.MapFrom(p => p.TransactionData))
				.ForMember(p => p.Address, m => m.MapFrom(p => p.HardwareAddress))
				.ForMember(p => p.CameraId, m => m.MapFrom(p => p.CameraId))
				.ForMember(p => p.EventDateTime, m => m.MapFrom(p => p.Transaction))
				.ForMember(p => p.EventIndex, m => m.MapFrom(p => p.EventDescriptionId))
				.IgnoreNullValues();

			// Uses the same rules as the Transaction map, except that HardwareType is filled from
			// Type and CardholderKey comes from PersonnelKey on the row itself instead of a
			// related Personnel record.
			CreateMap<FlexV2Transaction, Event>()
				.ForMember(p => p.Transaction, m => m.MapFrom(p => p.EventDateTime))
				.ForMember(p => p.Panel, m => m.MapFrom(p => p.PanelTime))
				.ForMember(p => p.UniqueId, m => m.MapFrom(p => p.TransID))
				.ForMember(p => p.TransactionData, m => m.MapFrom(p => p.TransactionData))
				.ForMember(p => p.CameraId, m => m.MapFrom(p => p.CameraID))
				.ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode.GetValueOrDefault(0)))
				.ForMember(p => p.CardNumber, m => m.MapFrom(p => p.KeyNumber))
				.ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
				.ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
				.ForMember(p => p.EventDescriptionId, m => m.MapFrom(p => p.EventTypeIndex.GetValueOrDefault(-1)))
				.ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
				.ForMember(p => p.GSACredential, m => m.MapFrom(p => p.LargeCard))
				.ForMember(p => p.HardwareAddress, m => m.MapFrom(p => p.HdwAddr.Trim()))
				.ForMember(p => p.HardwareDescription, m => m.MapFrom(p => p.HardwareDescription))
				.ForMember(p => p.HardwareUniqueKey, m => m.MapFrom(p => p.HdwUniqueKey))
				.ForMember(p => p.HardwareType, m => m.MapFrom(p => p.Type))
				.ForMember(p => p.CardholderKey, m => m.MapFrom(p => p.PersonnelKey))
				.IgnoreNullValues();
		}
	}
}
