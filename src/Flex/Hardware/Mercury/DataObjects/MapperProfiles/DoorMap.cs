/*
 * Configures AutoMapper conversions from the database door entity to the hardware door object, the
 * tree-builder door nodes and access-level door entries, plus a reverse map from the hardware door
 * back to the entity. Both tree node maps inherit address, description and key rules from the
 * HardwareTreeItem map.
 */
namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles;

using System.Linq;
using AutoMapper;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using IEC = Flex.EntityFrameworkCore;
using TBDoor = TreeBuilder.Door;
using TBBaseDoor = TreeBuilder.BaseDoor;

public class DoorMap : Profile
{
	public DoorMap()
	{
		// Address joins Site, SSP and DoorID, so site 1, SSP 2, door 5 gives "1.2.D5"; Driver
		// takes the key of the controller's site.
		this.CreateMap<IEC.Door, Door>()
			.ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
			.ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.SSP}.D{p.DoorID}"))
			.ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
			.ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
			.ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
			.ForMember(p => p.InputPoints, m => m.MapFrom(p => p.InputPoints))
			.ForMember(p => p.OutputPoints, m => m.MapFrom(p => p.OutputPoints))
			.ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers))
			.ForMember(p => p.Driver, m => m.MapFrom(p => p.ControllerRecord.SiteRecord.UniqueKey))
			.ForMember(p => p.SourceSystem, m => m.MapFrom(p => SourceSystem.FlexCore))
			.IgnoreNullValues();
		
		// A reader is dropped when the low 16 bits of MasterSlave equal its own number; for
		// example, MasterSlave 0x00010003 with reader 3 is excluded. Model becomes 0 when the
		// subcontroller has none.
		this.CreateMap<IEC.Door, TBDoor>()
			.IncludeBase<IEC.Door, HardwareTreeItem>()
			.ForMember(p => p.Inputs, m => m.MapFrom(p => p.InputPoints.OrderBy(o => o.PointNumber)))
			.ForMember(p => p.Outputs, m => m.MapFrom(p => p.OutputPoints.OrderBy(o => o.PointNumber)))
			.ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers.Where(o => (o.MasterSlave & 0xFFFF) != o.ReaderNumber).OrderBy(o => o.ReaderNumber)))
			.ForMember(p => p.Model, m => m.MapFrom(p => p.Subcontroller.Model ?? 0));
		
		this.CreateMap<IEC.Door, TBBaseDoor>()
			.IncludeBase<IEC.Door, HardwareTreeItem>()
			.ForMember(p => p.Model, m => m.MapFrom(p => p.Subcontroller.Model ?? 0));

		// IncludeAllDerived applies these member rules to the TBDoor and TBBaseDoor maps.
		this.CreateMap<IEC.Door, HardwareTreeItem>()
			.IncludeAllDerived()
			.ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.SSP}.D{p.DoorID}"))
			.ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
			.ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));

		// UniqueKey is ignored so the target entity keeps its own key, and Elevator is always set
		// to false.
		this.CreateMap<Door, IEC.Door>()
			.ForMember(p => p.UniqueKey, m => m.Ignore())
			.ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
			.ForMember(p => p.Elevator, m => m.MapFrom(p => false))
			.IgnoreNullValues();

		this.CreateMap<IEC.Door, AccessLevelDoor>()
		    .ForMember(dest => dest.Door, m => m.MapFrom(p => p))
		    .IgnoreNullValues();
	}
}
