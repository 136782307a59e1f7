/*
 * AutoMapper profile that maps only from the EventGroup entity to the hardware EventGroup, and
 * skips null source values.
 */
using Flex.EntityFrameworkCore;
using AutoMapper;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
    public class EventGroupMap : Profile
    {
        public EventGroupMap()
        {
            CreateMap<Flex.EntityFrameworkCore.EventGroup, EventGroup>()
                .ForMember(p => p.Description, m => m.MapFrom(p => p.GroupDescription))
                .ForMember(p => p.Id, m => m.MapFrom(p => p.Group)).IgnoreNullValues();
        }
    }
}
