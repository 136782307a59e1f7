/*
 * AutoMapper profile that turns the database SchindlerSetting entity into the Setting data object,
 * with every listed member mapped explicitly.
 */
using AutoMapper;
using DB = Flex.EntityFrameworkCore;

namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles
{
    public class SettingsMap : Profile
    {
        public SettingsMap()
        {
            // Each ForMember ties a Setting property to its source by lambda, so renaming a
            // property on either side breaks the build here rather than leaving a member unmapped.
            CreateMap<DB.SchindlerSetting, Setting>()
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.DefaultMasterGroup, m => m.MapFrom(p => p.DefaultMasterGroup))
                .ForMember(p => p.IPAddress, m => m.MapFrom(p => p.IPAddress))
                .ForMember(p => p.ImAliveSeconds, m => m.MapFrom(p => p.ImAliveSeconds))
                .ForMember(p => p.InterfaceId, m => m.MapFrom(p => p.InterfaceID))
                .ForMember(p => p.MaxAckSeconds, m => m.MapFrom(p => p.MaxAckSeconds))
                .ForMember(p => p.Port, m => m.MapFrom(p => p.Port))
                .ForMember(p => p.ReportPort, m => m.MapFrom(p => p.ReportPort))
                .ForMember(p => p.RetrySeconds, m => m.MapFrom(p => p.RetrySeconds))
                .IgnoreNullValues();
        }
    }
}
