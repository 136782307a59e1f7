using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
  using TimeSchedule = Flex.EntityFrameworkCore.TimeSchedule;

  /// <summary>
  /// AutoMapper profile for mapping between the TimeSchedule entity and the equivalent custom type.
  /// </summary>
  public class TimeScheduleMap : Profile
  {
    /// <summary>
    /// Constructor. 
    /// </summary>
    public TimeScheduleMap()
    {
      // map time schedule entity to custom type

      this.CreateMap<TimeSchedule, DataObjects.TimeSchedule>()
                 .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                 .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                 .ForMember(p => p.HostMacro, m => m.MapFrom(p => p.HostMacro ?? 0))
                 .ForMember(p => p.Mode, m => m.MapFrom(p => (TimeScheduleMode)(p.Mode ?? 0)))
                 .ForMember(p => p.ThreatManager, m => m.MapFrom(p => p.ThreatManager ?? 0))
                 .ForMember(p => p.Set, m => m.MapFrom(p => p.TimeScheduleSetRecord.UniqueKey))
                 .ForMember(p => p.Intervals, m => m.MapFrom(p => p.Intervals));

      // map custom type to time schedule entity

      this.CreateMap<DataObjects.TimeSchedule, TimeSchedule>()
                 .ForMember(p => p.UniqueKey, m => m.Ignore())
                 .ForMember(p => p.TimeSchedule1, m => m.Ignore())
                 .ForMember(p => p.TimeScheduleSet, m => m.Ignore())
                 .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                 .ForMember(p => p.HostMacro, m => m.MapFrom(p => p.HostMacro))
                 .ForMember(p => p.Mode, m => m.MapFrom(p => (int)p.Mode))
                 .ForMember(p => p.ThreatManager, m => m.MapFrom(p => p.ThreatManager))
                 .ForMember(p => p.Intervals, m => m.MapFrom(p => p.Intervals));
    }
  }
}
