using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// The Mercury <c>AccessLevelDoorMap</c> mapper profile. Map's the <see cref="AccessLevelDoor"/> EF entity to the  <see href="Flex.Hardware.DataObjects.AccessLevelGroupItem"/> data object.
    /// </summary>
    public class AccessLevelDoorMap : Profile
    {
        /// <summary>
        /// Creates a new instance of the <c>AccessLevelDoorMap</c> mapper profile.
        /// </summary>
        public AccessLevelDoorMap() 
        { 
            // Type is the door's SourceSystem enum name followed by ":Door", so the item's kind
            // can be told apart from elevator items. Every value here comes from the Door
            // navigation, which must be loaded before mapping.
            CreateMap<AccessLevelDoor, Flex.Hardware.DataObjects.AccessLevelGroupItem>()
                .ForMember(p => p.Type, m => m.MapFrom(p => $"{p.Door.SourceSystem}:Door"))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.Door.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => p.Door.Address))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Door.Description));
        }
    }
}
