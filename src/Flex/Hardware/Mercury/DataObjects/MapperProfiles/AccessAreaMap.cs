using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    /// <summary>
    /// The Mercury <c>AccessAreaMap</c> mapper profile. Map's an <see cref="Flex.EntityFrameworkCore.AccessArea"/> from Flex EF to the mercury <see cref="DataObjects.AccessArea"/> data object.
    /// </summary>
    public class AccessAreaMap : Profile
    {
        /// <summary>
        /// Instantiates a new instance of the <c>AccessAreaMap</c> class.
        /// </summary>
        public AccessAreaMap()
        {
            // Address is built as "Site.Controller.A" plus the area number, so site 1, controller
            // 2, area 5 gives "1.2.A5". The ControllerRecord navigation has to be loaded, or
            // ControllerKey cannot be read from its UniqueKey.
            CreateMap<Flex.EntityFrameworkCore.AccessArea, DataObjects.AccessArea>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.Controller}.A{p.AreaNumber}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey));
        }
    }
}
