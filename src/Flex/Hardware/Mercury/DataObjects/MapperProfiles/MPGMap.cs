/*
 * Registers the AutoMapper maps for MPG records in the constructor: entity to data object, entity
 * to tree-builder monitor point group, and data object back to entity.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.Services;
using Flex.Hardware.Mercury.TreeBuilder;
using System.Linq;


namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    public class MPGMap : Profile
    {
        public MPGMap()
        {
            TreeBuilderFilteredService treeBuilderFilteredLists = null;

            // Nullable numbers fall back to their defaults, so Driver and MPGNumber become 0 when
            // Site or MPGNumber is null. ControllerKey is read from the related controller
            // record's key.
            CreateMap<Flex.EntityFrameworkCore.MPG, DataObjects.MPG>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
                .ForMember(p => p.MPGDetails, m => m.MapFrom(p => p.MPGDetails))
                .ForMember(p => p.MPGID, m => m.MapFrom(p => p.MPGID))
                .ForMember(p => p.Driver, m => m.MapFrom(p => p.Site.GetValueOrDefault()))
                .ForMember(p => p.MPGNumber, m => m.MapFrom(p => p.MPGNumber.GetValueOrDefault()))
                .IgnoreNullValues();

            // Address joins Site, Controller and MPGNumber, so 3, 7 and 12 give "3.7.MPG12".
            // Details are split by PointType: 1 gives inputs, 0 gives outputs and anything above 1
            // gives doors. Each is kept only if its key is in the matching list of
            // treeBuilderFilteredLists.
            CreateMap<Flex.EntityFrameworkCore.MPG, TreeBuilder.MonitorPointGroup>()
                .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.MPG{2}", p.Site, p.Controller, p.MPGNumber)))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.IsSecureArea, m => m.MapFrom(p => p.IsSecuredArea))
                .ForMember(p => p.Inputs, m => m.MapFrom(p => p.MPGDetails.Where(o => o.PointType == 1 && treeBuilderFilteredLists.Inputs.Contains(o.InputPoint.UniqueKey)).Select((o) => o.InputPoint)))
                .ForMember(p => p.Outputs, m => m.MapFrom(p => p.MPGDetails.Where(o => o.PointType == 0 && treeBuilderFilteredLists.Outputs.Contains(o.OutputPoint.UniqueKey)).Select((i) => i.OutputPoint)))
                .ForMember(p => p.Doors, m => m.MapFrom(p => p.MPGDetails.Where(o => o.PointType > 1 && treeBuilderFilteredLists.Doors.Contains(o.Door.UniqueKey)).Select((d) => d.Door)))
                .IgnoreNullValues();

            // The reverse map copies Description but ignores UniqueKey, so the entity's existing
            // key is not replaced.
            CreateMap<DataObjects.MPG, Flex.EntityFrameworkCore.MPG>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .IgnoreNullValues();
        }

    }

}
