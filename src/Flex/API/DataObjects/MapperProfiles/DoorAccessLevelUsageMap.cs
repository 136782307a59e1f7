/*
 * Defines two-way AutoMapper conversions between the Entity Framework DoorAccessLevelUsage
 * composite and the API DoorAccessLevelUsage object. Reading from the database replaces missing
 * values: empty activation or deactivation dates become 1 January 2000, and empty escort code,
 * source system or subgroup type become 0. The column SrcSystem is exposed as SourceSystem.
 * Writing back copies each member directly, so a date that was filled with 1 January 2000 on the
 * way out is stored as that date rather than as empty.
 */
using System;
using AutoMapper;

namespace Flex.API.DataObjects.MapperProfiles;

/// <summary>
/// The maps declared in the constructor only take effect once this profile is added to an
/// AutoMapper configuration.
/// </summary>
public class DoorAccessLevelUsageMap : Profile
{
    /// <inheritdoc />
    public DoorAccessLevelUsageMap()
    {
        // Entity Framework -> Api
        CreateMap<Flex.EntityFrameworkCore.Composites.DoorAccessLevelUsage, API.DataObjects.DoorAccessLevelUsage>()
            .IgnoreNullValues()
                .ForMember(p => p.Activation,       m => m.MapFrom(p => p.Activation.GetValueOrDefault(new DateTime(2000, 1, 1))))
                .ForMember(p => p.Deactivation,     m => m.MapFrom(p => p.Deactivation.GetValueOrDefault(new DateTime(2000, 1, 1))))
                .ForMember(p => p.Description,      m => m.MapFrom(p => p.Description))
                .ForMember(p => p.EscortCode,       m => m.MapFrom(p => p.EscortCode.GetValueOrDefault(0)))
                .ForMember(p => p.SourceSystem,     m => m.MapFrom(p => p.SrcSystem.GetValueOrDefault(0)))
                .ForMember(p => p.SubGroupType,     m => m.MapFrom(p => p.SubGroupType.GetValueOrDefault(0)));
        
        // Api -> Entity Framework
        CreateMap<API.DataObjects.DoorAccessLevelUsage,Flex.EntityFrameworkCore.Composites.DoorAccessLevelUsage>()
            .IgnoreNullValues()
                .ForMember(p => p.Activation,       m => m.MapFrom(p => p.Activation))
                .ForMember(p => p.Deactivation,     m => m.MapFrom(p => p.Deactivation))
                .ForMember(p => p.Description,      m => m.MapFrom(p => p.Description))
                .ForMember(p => p.EscortCode,       m => m.MapFrom(p => p.EscortCode))
                .ForMember(p => p.SrcSystem,        m => m.MapFrom(p => p.SourceSystem))
                .ForMember(p => p.SubGroupType,     m => m.MapFrom(p => p.SubGroupType));
    }
}
