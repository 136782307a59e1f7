using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
  using TimeScheduleSet = Flex.EntityFrameworkCore.TimeScheduleSet;

  /// <summary>
  /// Auto Mapper configuration for mapping between the custom TimeScheduleSet type and the TimeScheduleSet database entity.
  /// </summary>
  public class TimeScheduleSetMap : Profile
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public TimeScheduleSetMap()
    {
      // map time schedule set entity to custom type

      this.CreateMap<TimeScheduleSet, DataObjects.TimeScheduleSet>()
                 .ForMember(p => p.Description, m => m.MapFrom(p => p.SetDescription))
                 .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                 .ForMember(p => p.TimeSchedules, m => m.MapFrom(p => p.TimeSchedules))
                 .ForMember(p => p.Default, m => m.MapFrom(p => p.TimeScheduleSet1 == 0));

      // map custom type to time schedule set entity

      this.CreateMap<DataObjects.TimeScheduleSet, TimeScheduleSet>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.SetDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.TimeSchedules, m => m.MapFrom(p => p.TimeSchedules));
    }
  }
}
