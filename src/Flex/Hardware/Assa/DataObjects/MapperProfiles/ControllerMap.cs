using AutoMapper;

namespace Flex.Hardware.Assa.DataObjects.MapperProfiles;

/// <summary>
/// A door service router as a controller of the hardware tree, holding its access points as doors.
/// </summary>
public class ControllerMap : Profile
{
    public ControllerMap()
    {
        // Addresses read "DSR{router}" and "DSR{router}.AP{access point}", e.g. "DSR1.AP7".
        CreateMap<EntityFrameworkCore.DSRDSR, TreeBuilder.Controller>()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"DSR{p.ID}"))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.Doors, m => m.MapFrom(p => p.DSRAccessPoints.OrderBy(d => d.ID)));

        CreateMap<EntityFrameworkCore.DSRAccessPoint, TreeBuilder.Door>()
            .ForMember(p => p.Address, m => m.MapFrom(p => $"DSR{p.DSRID}.AP{p.ID}"))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));
    }
}
