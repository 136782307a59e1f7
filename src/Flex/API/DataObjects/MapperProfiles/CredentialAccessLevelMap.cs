/*
 * Defines AutoMapper maps that turn access-level description and internal records into credential
 * access levels, and credential access levels into personnel access levels. The description and
 * internal maps unpack one packed RightsMask integer into floor, time, security level and two "for
 * all" flags, using the same bit layout in both places. Members not listed are left to
 * AutoMapper's same-name convention.
 */
using System;
using AutoMapper;
using Flex.API.DataObjects.Composite;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class CredentialAccessLevelMap : Profile
    {
        public CredentialAccessLevelMap()
        {
            // RightsMask layout: bits 0-9 default time, bit 10 use-time-for-all, bits 11-18
            // default floor, bit 19 use-floor-for-all, and bits 20-31 security level; for example
            // 0x300C05 gives time 5, use time true, floor 1, use floor false and security 3.
            CreateMap<AccessLevelDescription, CredentialAccessLevel>()
                .ForMember(p => p.Site, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.AccessLevel, m => m.MapFrom(p => p.AccessLevelID))
                .ForMember(p => p.Controller, m => m.MapFrom(p => p.SSP))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.SSPAccessLevel, m => m.MapFrom(p => p.SSPAccessLevel))
                .ForMember(p => p.Activation, m => m.MapFrom(p => p.Activation))
                .ForMember(p => p.Deactivation, m => m.MapFrom(p => p.Deactivation))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.EscortCode, m => m.MapFrom(p => p.EscortCode))
                .ForMember(p => p.LevelStatus, m => m.MapFrom(p => p.LevelStatus))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
                .ForMember(p => p.AccessLevelType, m => m.MapFrom(p => (AccessLevelType)p.AccessLevelType))
                .ForMember(p => p.DefaultFloor, m => m.MapFrom(p => Convert.ToInt32((p.RightsMask & 0x7F800) / 0x800)))
                .ForMember(p => p.DefaultTime, m => m.MapFrom(p => Convert.ToInt32(p.RightsMask & 0x3FF)))
                .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => Convert.ToInt32((p.RightsMask / 0x100000) & 0xFFF)))
                .ForMember(p => p.UseFloorForAll, m => m.MapFrom(p => (p.RightsMask & 0x80000) / 0x80000 != 0))
                .ForMember(p => p.UseTimeForAll, m => m.MapFrom(p => (p.RightsMask & 0x400) / 0x400 != 0))
                .IgnoreNullValues(true);
            // PrecisionAccess is always written as false. UpgDate and UpgDuration carry the
            // upgrade values only when TemporaryUpgrade is true and UpgradeDate is set to
            // something other than DateTime.MinValue; otherwise they become null and -1.
            CreateMap<CredentialAccessLevel, PersonnelAccessLevel>()
                .ForMember(p => p.TenantID, m => m.MapFrom(p => p.TenantId))
                .ForMember(p => p.KeycardID, m => m.MapFrom(p => p.KeyCard.KeycardID))
                .ForMember(p => p.PrecisionAccess, m => m.MapFrom(p => false))
                .ForMember(p => p.TempUpgrade, m => m.MapFrom(p => p.TemporaryUpgrade))
                .ForMember(p => p.UpgDate, m => m.MapFrom(p => (p.TemporaryUpgrade.HasValue && p.TemporaryUpgrade.Value && (p.UpgradeDate.HasValue && p.UpgradeDate != DateTime.MinValue) ? p.UpgradeDate : null)))
                .ForMember(p => p.UpgDuration, m => m.MapFrom(p => (p.TemporaryUpgrade.HasValue && p.TemporaryUpgrade.Value && (p.UpgradeDate.HasValue && p.UpgradeDate != DateTime.MinValue) ? p.UpgradeDuration : -1)))
                .ForMember(p => p.AccessLevel, m => m.MapFrom(p => p.AccessLevel))
                .ForMember(p => p.Site, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.SSP, m => m.MapFrom(p => p.Controller))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.PALUniqueKey))
                .IgnoreNullValues(true);
            // Address joins site, controller and SSP level, so Site 1, Controller 2 and
            // SSPAccessLevel 7 give "1.2.AL7". SecurityLevel uses the same bits as the first map
            // but is cast to the privileges enum here instead of being left as an int.
            CreateMap<InternalCredentialAccessLevel, CredentialAccessLevel>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.Controller}.AL{p.SSPAccessLevel}"))
                .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => (Flex.Privileges.Enumerators.SecurityLevel)((p.RightsMask / 0x100000) & 0xFFF)))
                .ForMember(p => p.DefaultFloor, m => m.MapFrom(p => Convert.ToInt32((p.RightsMask & 0x7F800) / 0x800)))
                .ForMember(p => p.DefaultTime, m => m.MapFrom(p => Convert.ToInt32(p.RightsMask & 0x3FF)))
                .ForMember(p => p.UseFloorForAll, m => m.MapFrom(p => (p.RightsMask & 0x80000) / 0x80000 != 0))
                .ForMember(p => p.UseTimeForAll, m => m.MapFrom(p => (p.RightsMask & 0x400) / 0x400 != 0))
                .IgnoreNullValues(true);
        }
    }
}
