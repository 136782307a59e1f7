/*
 * Maps an EngageDoor to a Door tree node with AutoMapper. The address is built from the site,
 * gateway and door numbers, and the name and unique key are copied across.
 */
using AutoMapper;
using Flex.Hardware.Engage.TreeBuilder;
using Controller = Flex.Hardware.Engage.TreeBuilder.Controller;
using Door = Flex.Hardware.Engage.TreeBuilder.Door;
using Flex.Hardware.DataObjects;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Engage.DataObjects.MapperProfiles
{
    public class DoorMap : Profile
    {
        public DoorMap()
        {
            CreateMap<EngageDoor, Door>()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.G{1}.D{2}", p.Site, p.GatewayID, p.DoorId)))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            ;
        }
    }
}
