/*
 * Registers AutoMapper maps that turn a Subcontroller record into a flat SubController and into
 * hardware tree items. The tree-item map sets Address, Description and UniqueKey, and the two tree
 * maps below take those members through IncludeBase and add only their own. Every point and reader
 * collection keeps only entries whose DoorID is zero.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects.Enumerations;
using Flex.Hardware.Mercury.TreeBuilder;
using AutoMapper;
using System.Linq;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
 
    public class SubControllerMap : Profile
    {
 
        public SubControllerMap()
        {
            // Address joins the site, controller and subcontroller numbers with dots, so Site 1,
            // Controller 4 and Subcontroller1 2 give "1.4.2". ControllerType casts the raw Model
            // number to the enum.
            CreateMap<Subcontroller, SubController>()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.{2}", p.Site, p.Controller, p.Subcontroller1)))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.ControllerType, m => m.MapFrom(p => (SubControllerType)p.Model))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.InputPoints, m => m.MapFrom(p => p.InputPoints.Where(w => w.DoorID == 0)))
                .ForMember(p => p.OutputPoints, m => m.MapFrom(p => p.OutputPoints.Where(w => w.DoorID == 0)))
                .ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers.Where(w => w.DoorID == 0)))
                .IgnoreNullValues();

            CreateMap<Subcontroller, HardwareTreeItem>()
                .IncludeAllDerived()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.{2}", p.Site, p.Controller, p.Subcontroller1)))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));

            // SubType is the Model number as text, so Model 7 gives "7".
            CreateMap<Subcontroller, BaseSubController>()
                .IncludeBase<Subcontroller, HardwareTreeItem>()
                .ForMember(p => p.SubType, m => m.MapFrom(p => string.Format("{0}", p.Model)));

            // Inputs and outputs are sorted by point number. A reader is dropped when the low 16
            // bits of MasterSlave equal its ReaderNumber. For example, MasterSlave 0x00030002
            // drops reader 2 but keeps reader 3.
            CreateMap<Subcontroller, TreeBuilder.SubController>()
                .IncludeBase<Subcontroller, HardwareTreeItem>()
                .ForMember(p => p.SubType, m => m.MapFrom(p => string.Format("{0}", p.Model)))
                .ForMember(p => p.Inputs, m => m.MapFrom(p => p.InputPoints.Where(w => w.DoorID == 0).OrderBy(o => o.PointNumber)))
                .ForMember(p => p.Outputs, m => m.MapFrom(p => p.OutputPoints.Where(w => w.DoorID == 0).OrderBy(o => o.PointNumber)))
                .ForMember(p => p.Readers, m => m.MapFrom(p => p.Readers.Where(w => w.DoorID == 0 && (w.MasterSlave & 0x0000ffff) != w.ReaderNumber).OrderBy(o => o.ReaderNumber)));
        }

    }

}
