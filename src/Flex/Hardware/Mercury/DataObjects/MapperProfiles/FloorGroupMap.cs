/*
 * Registers the AutoMapper conversion from the FloorGroup entity to the FloorGroup DTO, building a
 * dotted address and taking the controller key from the entity's ControllerRecord.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// The profile for the Floor Group entity. Uses Automapper
    /// </summary>
    public class FloorGroupMap: Profile
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FloorGroupMap()
        {
            // The address uses an F marker with FloorGrpID, so Site 1, SSP 2 and FloorGrpID 5 give
            // "1.2.F5".
            CreateMap<Flex.EntityFrameworkCore.FloorGroup, DataObjects.FloorGroup>()
                .ForMember(p=>p.UniqueKey, m=>m.MapFrom(p=>p.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.F{2}", p.Site, p.SSP, p.FloorGrpID)))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey));
        }
    }
}
