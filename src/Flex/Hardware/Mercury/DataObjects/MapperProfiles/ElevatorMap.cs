/*
 * Registers AutoMapper conversions from the Door entity to several elevator DTO shapes, and one
 * conversion from a DTO back to Door. Each forward map builds a dotted Address from Site, SSP and
 * a door identifier with an E marker. Each also copies the key and description, plus point and
 * reader collections where present; those collections need element maps in the same configuration.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Mercury.TreeBuilder;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// The profile for the Elevator entity. Uses Automapper
    /// </summary>
    public class ElevatorMap: Profile
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ElevatorMap()
        {
            // The address uses DoorNumber, so Site 1, SSP 2 and DoorNumber 3 give "1.2.E3".
            // ControllerKey and Driver are read through ControllerRecord and its SiteRecord, so
            // those navigations must be loaded on the Door. SourceSystem is always Undefined.
            CreateMap<Flex.EntityFrameworkCore.Door, Elevator>()
                .ForMember(p=>p.UniqueKey, m=>m.MapFrom(p=>p.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.E{2}", p.Site, p.SSP, p.DoorNumber)))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
                .ForMember(p => p.InputPoints, m => m.MapFrom(p => p.InputPoints))
                .ForMember(p => p.OutputPoints, m => m.MapFrom(p => p.OutputPoints))
                .ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers))
                .ForMember(p => p.Driver, m => m.MapFrom(p => p.ControllerRecord.SiteRecord.UniqueKey))
                .ForMember(p => p.SourceSystem, m => m.MapFrom(p=>SourceSystem.Undefined));
            // Unlike the map above, the address uses DoorID rather than DoorNumber, so the two
            // addresses can differ for the same Door.
            CreateMap<Flex.EntityFrameworkCore.Door, BaseElevator>()
               .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.E{2}", p.Site, p.SSP, p.DoorID)))
               .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
               .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));
            // The target is fully qualified as the TreeBuilder Elevator. Point collections land in
            // Inputs and Outputs, and the address uses DoorID.
            CreateMap<Flex.EntityFrameworkCore.Door, Flex.Hardware.Mercury.TreeBuilder.Elevator>()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.E{2}", p.Site, p.SSP, p.DoorID)))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Inputs, m => m.MapFrom(p => p.InputPoints))
                .ForMember(p => p.Outputs, m => m.MapFrom(p => p.OutputPoints))
                .ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers));
            // UniqueKey is ignored so an incoming DTO cannot overwrite the entity's key, and the
            // Elevator flag is set to true whatever the DTO holds.
            CreateMap<Elevator, Flex.EntityFrameworkCore.Door>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Description, m => m.MapFrom(p=>p.Description))
                .ForMember(p => p.Elevator, m => m.MapFrom(p => true)) // Elevator flag must never be changed by DTO
                .IgnoreNullValues();

            // Elevator is filled from the whole Door, so it relies on a Door map above for that
            // member's type.
            CreateMap<Flex.EntityFrameworkCore.Door, AccessLevelElevator>()
                .ForMember(dest=>dest.Elevator, m => m.MapFrom(p=>p))
                .IgnoreNullValues();
        }
    }
}
