/*
 * Registers an AutoMapper profile that turns an AccessLevelDescription entity into an AccessLevel,
 * copying most fields directly and unpacking several settings packed into the single RightsMask
 * integer.
 */
using System;
using AutoMapper;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Privileges.Enumerators;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles;

public class AccessLevelMap : Profile
{
    public AccessLevelMap()
    {
        CreateMap<Flex.EntityFrameworkCore.AccessLevelDescription, AccessLevel>()
            .ForMember(p => p.Level, m => m.MapFrom(p => p.SSPAccessLevel))
            .ForMember(p => p.Activation, m => m.MapFrom(p => p.Activation))
            .ForMember(p => p.Controller, m => m.MapFrom(p => p.SSP))
            .ForMember(p => p.Deactivation, m => m.MapFrom(p => p.Deactivation))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.EscortCode, m => m.MapFrom(p => p.EscortCode))
            .ForMember(p => p.LevelStatus, m => m.MapFrom(p => p.LevelStatus))
            .ForMember(p => p.LevelType, m => m.MapFrom(p => (API.DataObjects.Enumerations.AccessLevelType)p.AccessLevelType))
            .ForMember(p => p.RightsMask, m => m.MapFrom(p => p.RightsMask))
            .ForMember(p => p.Site, m => m.MapFrom(p => p.Site))
            .ForMember(p => p.AccessLevelId, m => m.MapFrom(p => p.AccessLevelID))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => (SecurityLevel)((p.RightsMask / 0x00100000) & 0x00000FFF)))
            .ForMember(p => p.DefaultFloor, m => m.MapFrom(p => Convert.ToInt32((p.RightsMask & 0x0007F800) / 0x00000800)))
            .ForMember(p => p.DefaultTime, m => m.MapFrom(p => Convert.ToInt32((p.RightsMask & 0x000003FF))))
            .ForMember(p => p.UseFloorForAll, m => m.MapFrom(p => (p.RightsMask & 0x00080000) / 0x00080000 != 0))
            .ForMember(p => p.UseTimeForAll, m => m.MapFrom(p => (p.RightsMask & 0x00000400) / 0x00000400 != 0))
            .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey));
    }
}
