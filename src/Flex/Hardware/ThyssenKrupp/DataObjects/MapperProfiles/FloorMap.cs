/*
 * Registers an AutoMapper map from a TKEFloor entity to a Floor, with FloorName and FloorNo
 * becoming Name and Number.
 */
using AutoMapper;
using FlexDev = Flex.EntityFrameworkCore;

namespace Flex.Hardware.ThyssenKrupp.DataObjects.MapperProfiles
{
    //Automapper profile for entity object Floor
    public class FloorMap : Profile
    {

        #region Constructor
        public FloorMap()
        {
            // HasRearExit is true only when HasRear is 1; 0 or 2 gives false.
            CreateMap<FlexDev.TKEFloor, Floor>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.FloorName))
                .ForMember(p => p.Number, m => m.MapFrom(p => p.FloorNo))
                .ForMember(p => p.HasRearExit, m => m.MapFrom(p => p.HasRear == 1));
        }
        #endregion
    }
}
