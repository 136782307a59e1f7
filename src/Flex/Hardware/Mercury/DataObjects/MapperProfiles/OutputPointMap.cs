/*
 * Defines AutoMapper conversions between the database OutputPoint entity and three read-side
 * shapes, plus one map from the read-side OutputPoint back onto the entity. Each read map builds
 * the dotted address from the entity's site, controller, subcontroller and point number. Some read
 * maps also take keys from related controller, subcontroller or door records. The write map leaves
 * the entity's own UniqueKey untouched.
 */
using AutoMapper;
using Flex.Hardware.Mercury.TreeBuilder;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    public class OutputPointMap : Profile
    {
        /// <summary>
        /// Every map is registered when the profile is constructed, so AutoMapper must load this
        /// profile before any of these conversions are used.
        /// </summary>
        public OutputPointMap()
        {
            //query projection configurations

            CreateMap<Flex.EntityFrameworkCore.OutputPoint, OutputPoint>().IgnoreNullValues(true)
               .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
               .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.{2}.O{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
               .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
               .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
               .ForMember(p => p.SubControllerKey, m => m.MapFrom(p => p.SubcontrollerRecord.UniqueKey));

            // Address is "site.controller.subcontroller.O" plus point number;
            // site 1, controller 2, subcontroller 0, point 3 gives "1.2.0.O3". The other read maps
            // build the same string.
            CreateMap<Flex.EntityFrameworkCore.OutputPoint, SubcontrollerOutput>().IgnoreNullValues(true)
               .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.{2}.O{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
               .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
               .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey));

            // ParentKey comes from the related Door record. ParentType is "0:Elevator" when
            // Door.Elevator is true and "0:Door" otherwise.
            CreateMap<Flex.EntityFrameworkCore.OutputPoint, Output>().IgnoreNullValues(true)
               .ForMember(p => p.Address, m => m.MapFrom(p => string.Format("{0}.{1}.{2}.O{3}", new object[] { p.Site, p.Controller, p.Subcontroller, p.PointNumber })))
               .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
               .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
               .ForMember(p => p.ParentKey, m => m.MapFrom(p => p.Door.UniqueKey))
               .ForMember(p => p.ParentType, m => m.MapFrom(p => p.Door.Elevator? "0:Elevator": "0:Door"))
               ;

            //persistence usecase (update/modify/insert) configurations
            CreateMap<OutputPoint, Flex.EntityFrameworkCore.OutputPoint>().IgnoreNullValues(true)
               .ForMember(p => p.UniqueKey, m => m.Ignore())
               .ForMember(p => p.Description, m => m.MapFrom(p => p.Description));

        }
    }
}
