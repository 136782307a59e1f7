/*
 * AutoMapper profile that converts event descriptions between the Flex.EntityFrameworkCore entity
 * and the hardware EventDescription in both directions. It pairs renamed members such as Group
 * with GroupIndex, EventTypeIndex with UniqueId and RTN with ReturnToNormal.
 */
using Flex.EntityFrameworkCore;
using AutoMapper;
using System.Collections.Generic;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
    public class EventDescriptionMap : Profile
    {
        public EventDescriptionMap()
        {
            // The trailing IgnoreNullValues applies to every member of this map. A null source
            // value therefore leaves the destination member unchanged instead of clearing it.
            CreateMap<Flex.EntityFrameworkCore.EventDescription, EventDescription>()
                .ForMember(p => p.Description, m => m.MapFrom(p => p.TransactionDescription))
                .ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
                .ForMember(p => p.GroupIndex, m => m.MapFrom(p => p.Group))
                .ForMember(p => p.UniqueId, m => m.MapFrom(p => p.EventTypeIndex))
                .ForMember(p => p.IsAlarm, m => m.MapFrom(p => p.Alarm))
                .ForMember(p => p.Log, m => m.MapFrom(p => p.LOG))
                .ForMember(p => p.Priority, m => m.MapFrom(p => p.Priority.GetValueOrDefault(1)))
                .ForMember(p => p.ReturnToNormal, m => m.MapFrom(p => p.RTN)).IgnoreNullValues();

            CreateMap<EventDescription, Flex.EntityFrameworkCore.EventDescription>()
                .ForMember(p => p.TransactionDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.Display, m => m.MapFrom(p => p.Display))
                .ForMember(p => p.Group, m => m.MapFrom(p => p.GroupIndex))
                .ForMember(p => p.EventTypeIndex, m => m.MapFrom(p => p.UniqueId))
                .ForMember(p => p.Alarm, m => m.MapFrom(p => p.IsAlarm))
                .ForMember(p => p.LOG, m => m.MapFrom(p => p.Log))
                .ForMember(p => p.Priority, m => m.MapFrom(p => p.Priority))
                .ForMember(p => p.RTN, m => m.MapFrom(p => p.ReturnToNormal)).IgnoreNullValues();
        }
    }
}
