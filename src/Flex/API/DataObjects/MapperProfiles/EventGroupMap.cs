/*
 * Maps the database EventGroup entity to the API EventGroup object and back, renaming
 * GroupDescription, SrcSystem and Group to Description, SourceSystem and UniqueKey.
 */
using AutoMapper;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class EventGroupMap : Profile
    {
        public EventGroupMap()
        {
            CreateMap<Flex.EntityFrameworkCore.EventGroup, EventGroup>()
                .ForMember(p => p.Description, m => m.MapFrom(p => p.GroupDescription))
                .ForMember(p => p.IconUsed, m => m.MapFrom(p => p.IconUsed))
                .ForMember(p => p.SourceSystem, m => m.MapFrom(p => p.SrcSystem))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.Group));
            // Each rename here mirrors one in the map above, so a member renamed on either type
            // must be changed in both maps.
            CreateMap<EventGroup, Flex.EntityFrameworkCore.EventGroup>()
                .ForMember(p => p.GroupDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.IconUsed, m => m.MapFrom(p => p.IconUsed))
                .ForMember(p => p.Group, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.SrcSystem, m => m.MapFrom(p => p.SourceSystem))
                .IgnoreNullValues();
        }
    }
}
