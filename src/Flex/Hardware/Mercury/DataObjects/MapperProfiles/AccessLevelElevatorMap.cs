using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// The Mercury <c>AccessLevelElevatorMap</c> mapper profile. Map's the <see cref="AccessLevelElevator"/> EF entity to the  <see href="Flex.Hardware.DataObjects.AccessLevelGroupItem"/> data object.
    /// </summary>
    public class AccessLevelElevatorMap : Profile
    {
        /// <summary>
        /// Creates a new instance of the <c>AccessLevelElevatorMap</c> mapper profile.
        /// </summary>
        public AccessLevelElevatorMap()
        {
            // Type is the elevator's SourceSystem enum name followed by ":Elevator", matching the
            // door format apart from the suffix. Key, address and description are all read through
            // the Elevator navigation, so it must be loaded first.
            CreateMap<AccessLevelElevator, Flex.Hardware.DataObjects.AccessLevelGroupItem>()
                .ForMember(p => p.Type, m => m.MapFrom(p => $"{p.Elevator.SourceSystem}:Elevator"))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.Elevator.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => p.Elevator.Address))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Elevator.Description));
        }
    }
}
