/*
 * Converts event descriptions both ways between the Entity Framework entity and the API data
 * object with AutoMapper. Most fields are renamed on the way; for example, TransactionDescription
 * becomes Description, RTN becomes ReturnToNormal, and EventTypeIndex becomes UniqueId. The
 * reverse map reapplies every pair and then calls IgnoreNullValues.
 */
namespace Flex.API.DataObjects.MapperProfiles;
using AutoMapper;
using Flex.EntityFrameworkCore;

public class EventDescriptionMap : Profile
{
    /// <summary>
    /// Seven of the nine mapped pairs differ in name, and Display and Priority are listed
    /// explicitly as well. Any rename changed in one direction must be mirrored in the other.
    /// EventFlags and SubGroup have no configured DTO source and are ignored in the reverse map, so
    /// an existing entity keeps its values for them.
    /// </summary>
    public EventDescriptionMap()
    {
        // From Composite To DTO
        CreateMap<Flex.EntityFrameworkCore.EventDescription, Flex.API.DataObjects.EventDescription>()
            .ForMember(p => p.Description, m => m.MapFrom(p => p.TransactionDescription))
            .ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
            .ForMember(p => p.GroupIndex, m => m.MapFrom(p => p.Group))
            .ForMember(p => p.IsAlarm, m => m.MapFrom(p => p.Alarm))
            .ForMember(p => p.Log, m => m.MapFrom(p => p.LOG))
            .ForMember(p => p.Priority, m => m.MapFrom(p => p.Priority))
            .ForMember(p => p.ReturnToNormal, m => m.MapFrom(p => p.RTN))
            .ForMember(p => p.SourceSystem, m => m.MapFrom(p => p.SrcSystem))
            .ForMember(p => p.UniqueId, m => m.MapFrom(p => p.EventTypeIndex));

        // From DTO To Composite, without updating null values.
        CreateMap<Flex.API.DataObjects.EventDescription, Flex.EntityFrameworkCore.EventDescription>()
            .ForMember(p => p.EventFlags, m => m.Ignore())
            .ForMember(p => p.SubGroup, m => m.Ignore())
            .ForMember(p => p.TransactionDescription, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
            .ForMember(p => p.Group, m => m.MapFrom(p => p.GroupIndex))
            .ForMember(p => p.Alarm, m => m.MapFrom(p => p.IsAlarm))
            .ForMember(p => p.LOG, m => m.MapFrom(p => p.Log))
            .ForMember(p => p.Priority, m => m.MapFrom(p => p.Priority))
            .ForMember(p => p.RTN, m => m.MapFrom(p => p.ReturnToNormal))
            .ForMember(p => p.EventTypeIndex, m => m.MapFrom(p => p.UniqueId))
            .ForMember(p => p.SrcSystem, m => m.MapFrom(p => p.SourceSystem))
            .IgnoreNullValues();
    }
}
