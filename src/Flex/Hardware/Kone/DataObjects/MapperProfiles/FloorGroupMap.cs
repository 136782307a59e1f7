using AutoMapper;
using FlexDev = Flex.EntityFrameworkCore;

namespace Flex.Hardware.Kone.DataObjects.MapperProfiles
{
    //Automapper profile for entity object KoneFloorGroup
    public class FloorGroupMap : Profile
    {
        public FloorGroupMap()
        {
            // The address is the group's number, the description its name.
            CreateMap<FlexDev.KoneFloorGroup, FloorGroup>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Id}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Name));
        }
    }
}
