/*
 * Registers AutoMapper maps that turn a stored input point into three shapes: the API object, a
 * subcontroller input node and a door-attached input node. It also registers one map from the API
 * object back to the stored record. The three outgoing maps build the same dotted address from
 * site, controller, subcontroller and point number. The maps share no state; AutoMapper picks one
 * by source and destination type.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.TreeBuilder;
using System;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// Maps stored input points to the API object and the hardware tree nodes, and the API object
    /// back to the stored record.
    /// </summary>
    public class InputPointMap : Profile
    {
        /// <summary>
        /// Every map is registered here, so the profile must be added to the mapper configuration
        /// before any of these conversions are requested.
        /// </summary>
        public InputPointMap()
        {
            // With site 1, controller 2, subcontroller 3 and point 4, the address becomes
            // "1.2.3.I4". The controller and subcontroller keys are read through navigation
            // properties, so those records must be loaded to fill them.
            CreateMap<Flex.EntityFrameworkCore.InputPoint, Flex.Hardware.Mercury.DataObjects.InputPoint>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => String.Format("{0}.{1}.{2}.I{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
                .ForMember(p => p.SubControllerKey, m => m.MapFrom(p => p.SubcontrollerRecord.UniqueKey))
                .IgnoreNullValues();

            // Type is ignored here, so this map never sets it.
            CreateMap<Flex.EntityFrameworkCore.InputPoint, Flex.Hardware.Mercury.TreeBuilder.SubcontrollerInput>()
                .ForMember(p => p.Address, m => m.MapFrom(p => String.Format("{0}.{1}.{2}.I{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.Type, m => m.Ignore())
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .IgnoreNullValues();

            // The parent is the point's door, and its type depends on the door's Elevator flag:
            // true gives "0:Elevator", otherwise "0:Door".
            CreateMap<Flex.EntityFrameworkCore.InputPoint, Flex.Hardware.Mercury.TreeBuilder.Input>()
                .ForMember(p => p.Address, m => m.MapFrom(p => String.Format("{0}.{1}.{2}.I{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.Type, m => m.Ignore())
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.ParentKey, m => m.MapFrom(p => p.Door.UniqueKey))
                .ForMember(p => p.ParentType, m => m.MapFrom(p => (p.Door.Elevator ? "0:Elevator" : "0:Door")))
                .IgnoreNullValues();

            // UniqueKey is ignored so updating an existing record never replaces its stored key
            // with the incoming one.
            CreateMap<DataObjects.InputPoint, EntityFrameworkCore.InputPoint>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .IgnoreNullValues();
        }
    }
}
