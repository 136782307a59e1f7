using System;
using AutoMapper;

namespace Flex.Hardware.DataObjects.MapperProfiles;

/// <summary>
/// Map between <see cref="Flex.EntityFrameworkCore.TimeScheduleInterval"/> and <see cref="Flex.Hardware.DataObjects.TimeScheduleInterval"/> types.
/// </summary>
public class TimeScheduleIntervalMap : Profile
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TimeScheduleIntervalMap"/> class.
    /// </summary>
    public TimeScheduleIntervalMap()
    {
        // Start and Stop are rebuilt as today's date plus the stored minutes past midnight, so a
        // null BeginMPM or EndMPM becomes midnight. Each holiday flag reads one bit of the mask;
        // for example, 0b00000101 sets only Holiday1 and Holiday3.
        CreateMap<Flex.EntityFrameworkCore.TimeScheduleInterval, TimeScheduleInterval>()
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.Sunday, m => m.MapFrom(p => p.Sunday))
            .ForMember(p => p.Monday, m => m.MapFrom(p => p.Monday))
            .ForMember(p => p.Tuesday, m => m.MapFrom(p => p.Tuesday))
            .ForMember(p => p.Wednesday, m => m.MapFrom(p => p.Wednesday))
            .ForMember(p => p.Thursday, m => m.MapFrom(p => p.Thursday))
            .ForMember(p => p.Friday, m => m.MapFrom(p => p.Friday))
            .ForMember(p => p.Saturday, m => m.MapFrom(p => p.Saturday))
            .ForMember(p => p.Start, m => m.MapFrom(p => Convert.ToDateTime(DateTime.Today).AddMinutes(p.BeginMPM ?? 0)))
            .ForMember(p => p.Stop, m => m.MapFrom(p => Convert.ToDateTime(DateTime.Today).AddMinutes(p.EndMPM ?? 0)))
            .ForMember(p => p.Holiday1, m => m.MapFrom(p => (p.Holiday & 0b00000001) != 0))
            .ForMember(p => p.Holiday2, m => m.MapFrom(p => (p.Holiday & 0b00000010) != 0))
            .ForMember(p => p.Holiday3, m => m.MapFrom(p => (p.Holiday & 0b00000100) != 0))
            .ForMember(p => p.Holiday4, m => m.MapFrom(p => (p.Holiday & 0b00001000) != 0))
            .ForMember(p => p.Holiday5, m => m.MapFrom(p => (p.Holiday & 0b00010000) != 0))
            .ForMember(p => p.Holiday6, m => m.MapFrom(p => (p.Holiday & 0b00100000) != 0))
            .ForMember(p => p.Holiday7, m => m.MapFrom(p => (p.Holiday & 0b01000000) != 0))
            .ForMember(p => p.Holiday8, m => m.MapFrom(p => (p.Holiday & 0b10000000) != 0));
        
        // Packs the eight holiday flags into one mask, with HolidayN at bit N-1. Multiplication
        // binds tighter than |, so Holiday2 and Holiday4 give 2 | 8 = 10. When no flag is set, the
        // last term adds 0, so the mask is 0 and reading the record back
        // yields all eight flags false. Only the time of day is stored, and the
        // int cast drops seconds (08:30:45 becomes 510). UniqueKey and TimeSchedule are ignored,
        // so mapping onto an existing record leaves its key and parent untouched.
        CreateMap<TimeScheduleInterval, Flex.EntityFrameworkCore.TimeScheduleInterval>()
            .ForMember(p => p.UniqueKey, m => m.Ignore())
            .ForMember(p => p.TimeSchedule, m => m.Ignore())
            .ForMember(p => p.Sunday, m => m.MapFrom(p => p.Sunday))
            .ForMember(p => p.Monday, m => m.MapFrom(p => p.Monday))
            .ForMember(p => p.Tuesday, m => m.MapFrom(p => p.Tuesday))
            .ForMember(p => p.Wednesday, m => m.MapFrom(p => p.Wednesday))
            .ForMember(p => p.Thursday, m => m.MapFrom(p => p.Thursday))
            .ForMember(p => p.Friday, m => m.MapFrom(p => p.Friday))
            .ForMember(p => p.Saturday, m => m.MapFrom(p => p.Saturday))
            .ForMember(p => p.BeginMPM, m => m.MapFrom(p => (int)p.Start.TimeOfDay.TotalMinutes))
            .ForMember(p => p.EndMPM, m => m.MapFrom(p => (int)p.Stop.TimeOfDay.TotalMinutes))
            .ForMember(p => p.Holiday, m => m.MapFrom(p => 
                (p.Holiday1 ? 0b00000001 : 0) |
                (p.Holiday2 ? 0b00000001 : 0) * 2 |
                (p.Holiday3 ? 0b00000001 : 0) * 4 |
                (p.Holiday4 ? 0b00000001 : 0) * 8 |
                (p.Holiday5 ? 0b00000001 : 0) * 16 |
                (p.Holiday6 ? 0b00000001 : 0) * 32 |
                (p.Holiday7 ? 0b00000001 : 0) * 64 |
                (p.Holiday8 ? 0b00000001 : 0) * 128 | 
                (p.Holiday1 || p.Holiday2 || p.Holiday3 || p.Holiday4 || p.Holiday5 || p.Holiday6 || p.Holiday7 || p.Holiday8 ? 0 : 0)
            ));
    }
}
