/*
 * Converts three kinds of event source, two transaction record types and an interop event, into
 * one Event type, so the rest of the code can handle every source the same way. All the maps are
 * registered in the profile's constructor. AutoMapper reads them when a configuration is built
 * that includes this profile, and callers then use them through the mapper. The maps differ mostly
 * in how they convert nullable and text fields. The transaction maps fill defaults for missing
 * numbers and trim the hardware address, while the interop map parses the card number and hardware
 * key from text.
 */
namespace Flex.Relay.DataObjects.MapperProfiles;

using AutoMapper;
using Flex.EntityFrameworkCore;

/// <summary>
/// Deriving from Profile lets AutoMapper pick up these maps, either by scanning assemblies for
/// profiles or by adding the profile explicitly. The class holds no state beyond the maps it
/// registers.
/// </summary>
public class EventMap: Profile
{
    /// <summary>
    /// Each CreateMap call below registers one source-to-Event map. The order of the calls does not
    /// matter, because each one has its own source type. Any Event member not named in a ForMember
    /// falls back to AutoMapper's name matching, so renaming a member on either side can silently
    /// change what gets filled.
    /// </summary>
    public EventMap()
    {
        // A missing FacilityCode becomes 0 and a missing EventTypeIndex becomes -1. This means a
        // record with no type index yields EventDescriptionId -1 rather than 0, keeping it apart
        // from a real index of 0. CardholderKey is read through the Personnel record's UniqueKey.
        // HdwAddr is trimmed, so "12 " arrives as "12". HardwareType is ignored, so the target
        // keeps whatever value it already had.
        CreateMap<Transaction, Event>()
            .ForMember(
                p => p.Transaction, m => m.MapFrom(
                    p => p.EventDateTime
                )
            )
            .ForMember(
                p => p.Panel, m => m.MapFrom(
                    p => p.PanelTime
                )
            )
            .ForMember(
                p => p.CardholderKey, m => m.MapFrom(
                    p => p.Personnel.UniqueKey
                )
            )
            .ForMember(
                p => p.UniqueId, m => m.MapFrom(
                    p => p.TransID
                )
            )
            .ForMember(
                p => p.TransactionData, m => m.MapFrom(
                    p => p.TransactionData
                )
            )
            .ForMember(
                p => p.CameraId, m => m.MapFrom(
                    p => p.CameraID
                )
            )
            .ForMember(
                p => p.FacilityCode, m => m.MapFrom(
                    p => p.FacilityCode.GetValueOrDefault(0)
                )
            )
            .ForMember(
                p => p.CardNumber, m => m.MapFrom(
                    p => p.KeyNumber
                )
            )
            .ForMember(
                p => p.LastName, m => m.MapFrom(
                    p => p.LastName
                )
            )
            .ForMember(
                p => p.FirstName, m => m.MapFrom(
                    p => p.FirstName
                )
            )
            .ForMember(
                p => p.EventDescriptionId, m => m.MapFrom(
                    p => p.EventTypeIndex.GetValueOrDefault(-1)
                )
            )
            .ForMember(
                p => p.Display, m => m.MapFrom(
                    p => p.Display
                )
            )
            .ForMember(
                p => p.GSACredential, m => m.MapFrom(
                    p => p.LargeCard
                )
            )
            .ForMember(
                p => p.HardwareAddress, m => m.MapFrom(
                    p => p.HdwAddr.Trim()
                )
            )
            .ForMember(
                p => p.HardwareDescription, m => m.MapFrom(
                    p => p.HardwareDescription
                )
            )
            .ForMember(
                p => p.HardwareUniqueKey, m => m.MapFrom(
                    p => p.HdwUniqueKey
                )
            )
            .ForMember(
                p => p.HardwareType, m => m.Ignore()
            )
            .IgnoreNullValues();

        // This map copies the Transaction map field for field, with two differences. CardholderKey
        // is read directly from PersonnelKey instead of through a related Personnel record, and
        // HardwareType is filled from Type instead of being ignored. Keep the defaults shared by
        // both maps in step, such as 0 for FacilityCode and -1 for EventDescriptionId, so that
        // Event values mean the same whichever source produced them.
        CreateMap<FlexV2Transaction, Event>()
            .ForMember(
                p => p.Transaction, m => m.MapFrom(
                    p => p.EventDateTime
                )
            )
            .ForMember(
                p => p.Panel, m => m.MapFrom(
                    p => p.PanelTime
                )
            )
            .ForMember(
                p => p.UniqueId, m => m.MapFrom(
                    p => p.TransID
                )
            )
            .ForMember(
                p => p.TransactionData, m => m.MapFrom(
                    p => p.TransactionData
                )
            )
            .ForMember(
                p => p.CameraId, m => m.MapFrom(
                    p => p.CameraID
                )
            )
            .ForMember(
                p => p.FacilityCode, m => m.MapFrom(
                    p => p.FacilityCode.GetValueOrDefault(0)
                )
            )
            .ForMember(
                p => p.CardNumber, m => m.MapFrom(
                    p => p.KeyNumber
                )
            )
            .ForMember(
                p => p.LastName, m => m.MapFrom(
                    p => p.LastName
                )
            )
            .ForMember(
                p => p.FirstName, m => m.MapFrom(
                    p => p.FirstName
                )
            )
            .ForMember(
                p => p.EventDescriptionId, m => m.MapFrom(
                    p => p.EventTypeIndex.GetValueOrDefault(-1)
                )
            )
            .ForMember(
                p => p.Display, m => m.MapFrom(
                    p => p.Display
                )
            )
            .ForMember(
                p => p.GSACredential, m => m.MapFrom(
                    p => p.LargeCard
                )
            )
            .ForMember(
                p => p.HardwareAddress, m => m.MapFrom(
                    p => p.HdwAddr.Trim()
                )
            )
            .ForMember(
                p => p.HardwareDescription, m => m.MapFrom(
                    p => p.HardwareDescription
                )
            )
            .ForMember(
                p => p.HardwareUniqueKey, m => m.MapFrom(
                    p => p.HdwUniqueKey
                )
            )
            .ForMember(
                p => p.HardwareType, m => m.MapFrom(
                    p => p.Type
                )
            )
            .ForMember(
                p => p.CardholderKey, m => m.MapFrom(
                    p => p.PersonnelKey
                )
            )
            .IgnoreNullValues();

        // The interop source keeps its timestamps in Header and its display text in AlarmDisplay,
        // so those nested members are read directly. UniqueId is ignored, so the target keeps its
        // existing value. TransData is trimmed before it is copied. The Card text goes through
        // decimal.TryParse with the current culture: "1234" gives 1234, while null, empty or
        // non-numeric text gives 0. As a result, a card number of 0 may stand for either a real
        // zero or unreadable text. HardwareUniqueKey becomes a Guid only when Guid.TryParse
        // accepts the text, and the target receives null otherwise.
        CreateMap<Interop.Event, Event>()
            .ForMember(
                p => p.CardholderKey, m => m.Ignore()
            )
            .ForMember(
                p => p.UniqueId, m => m.Ignore()
            )
            .ForMember(
                p => p.Transaction, m => m.MapFrom(
                    p => p.Header.Trans
                )
            )
            .ForMember(
                p => p.Panel, m => m.MapFrom(
                    p => p.Header.Panel
                )
            )
            .ForMember(
                p => p.CameraId, m => m.MapFrom(
                    p => p.CameraId
                )
            )
            .ForMember(
                p => p.TransactionData, m => m.MapFrom(
                    p => p.TransData.Trim()
                )
            )
            .ForMember(
                p => p.FacilityCode, m => m.MapFrom(
                    p => p.FacilityCode
                )
            )
            .ForMember(
                p => p.CardNumber, m => m.MapFrom(
                    (source, target, dest) => decimal.TryParse(
                        source.Card, out var value
                    ) ? value : decimal.Zero
                )
            )
            .ForMember(
                p => p.GSACredential, m => m.MapFrom(
                    p => p.LargeCard
                )
            )
            .ForMember(
                p => p.LastName, m => m.MapFrom(
                    p => p.Last
                )
            )
            .ForMember(
                p => p.FirstName, m => m.MapFrom(
                    p => p.First
                )
            )
            .ForMember(
                p => p.EventDescriptionId, m => m.MapFrom(
                    p => p.EventIndex
                )
            )
            .ForMember(
                p => p.Display, m => m.MapFrom(
                    p => p.AlarmDisplay.Display
                )
            )
            .ForMember(
                p => p.HardwareAddress, m => m.MapFrom(
                    p => p.HardwareAddress
                )
            )
            .ForMember(
                p => p.HardwareDescription, m => m.MapFrom(
                    p => p.HardwareDescription
                )
            )
            .ForMember(
                p => p.HardwareUniqueKey, m => m.MapFrom(
                    (source, target, dest) =>
                        Guid.TryParse(source.HardwareUniqueKey, out var output) ? output : (Guid?)null
                )
            )
            .ForMember(
                p => p.CardholderKey, m => m.MapFrom(
                    p => p.CardholderKey
                )
            )
            .ForMember(
                p => p.HardwareType, m => m.MapFrom(
                    p => p.HardwareType
                )
            )
            .IgnoreNullValues();
    }
}
