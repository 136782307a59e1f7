/*
 * Registers an AutoMapper map from a TKEFloorGroup entity to a FloorGroup, with Name becoming
 * Description.
 */
using AutoMapper;
using FlexDev = Flex.EntityFrameworkCore;

namespace Flex.Hardware.ThyssenKrupp.DataObjects.MapperProfiles
{
    //Automapper profile for entity object FloorGroup
    public class FloorGroupMap : Profile
    {
        #region Constructor
        public FloorGroupMap()
        {
            // Address is the entity Id written as text, so an Id of 7 becomes the string 7.
            CreateMap<FlexDev.TKEFloorGroup, FloorGroup>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Id}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Name));
        }
        #endregion
    }
}
