/*
 * AutoMapper profile that turns stored AxisDoor entities into two door shapes, then turns one of
 * those shapes into access-level group items.
 */
using AutoMapper;

namespace Flex.Hardware.Axis.DataObjects.MapperProfiles
{
    public class DoorMap : Profile
    {
        public DoorMap()
        {
            // Address joins a leading "1." with the controller and door IDs, e.g. controller 3 and
            // door 12 give "1.AX3.D12"; Description takes the door's Name.
            CreateMap<Flex.EntityFrameworkCore.AxisDoor, TreeBuilder.Door>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"1.AX{p.DoorController.ID}.D{p.ID}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Name))
                .ForMember(p=> p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));
            
            // Same address without the "1." prefix, e.g. "AX3.D12"; SourceSystem is fixed to Axis
            // whatever the entity holds.
            CreateMap<EntityFrameworkCore.AxisDoor, Door>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"AX{p.DoorController.ID}.D{p.ID}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.SourceSystem, m => m.MapFrom(p => Hardware.DataObjects.Enumerations.SourceSystem.Axis));

            // Type puts the SourceSystem enum name before ":Door", so a door from the map above
            // becomes "Axis:Door".
            CreateMap<Door, Hardware.DataObjects.AccessLevelGroupItem>()
                .ForMember(p => p.Type, m => m.MapFrom(p => $"{p.SourceSystem}:Door"))
                .ForMember(p => p.Address, m => m.MapFrom(p => p.Address))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description));
        }
    }
}
