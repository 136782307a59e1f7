/*
 * Maps an IsonasController record onto a tree-builder Door, building its address from the site and
 * ID and taking its description from the controller name.
 */
using AutoMapper;

using Flex.EntityFrameworkCore;
using Flex.Hardware.Isonas.TreeBuilder;
using Door = Flex.Hardware.Isonas.TreeBuilder.Door;

namespace Flex.Hardware.Isonas.DataObjects.MapperProfiles;

public class DoorMap : Profile
{
    public DoorMap()
    {
        _ = CreateMap<IsonasController, Door>()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.IS.D{p.ID}"))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Name))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));
    }
}
