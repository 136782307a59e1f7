/*
 * Defines two AutoMapper mappings: stored credential access levels to the API's
 * PersonnelAccessLevel, and internal access levels to PrecisionCredentialAccessLevel with door and
 * schedule IDs unpacked from bit fields.
 */
using System;
using AutoMapper;
using Flex.API.DataObjects.Composite;
using Flex.API.DataObjects.Enumerations;
using Flex.API.DataObjects.MapperProfiles.Resolvers;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class PrecisionCredentialAccessLevelMap : Profile
    {
        public PrecisionCredentialAccessLevelMap()
        {
            // UpgDate and UpgDuration are copied only when TemporaryUpgrade is true and
            // UpgradeDate is set to something other than DateTime.MinValue. Otherwise they become
            // null and -1; for example, TemporaryUpgrade true with UpgradeDate MinValue gives null
            // and -1. ID is left unmapped.
            CreateMap<PrecisionCredentialAccessLevel, PersonnelAccessLevel>()
                .ForMember(p => p.TenantID, m => m.MapFrom(p => p.TenantId))
                .ForMember(p => p.KeycardID, m => m.MapFrom(p => p.KeyCard.KeycardID))
                .ForMember(p => p.PrecisionAccess, m => m.MapFrom(p => p.PrecisionAccess))
                .ForMember(p => p.TempUpgrade, m => m.MapFrom(p => p.TemporaryUpgrade))
                .ForMember(p => p.UpgDate, m => m.MapFrom(p => p.TemporaryUpgrade.HasValue && p.TemporaryUpgrade.Value && p.UpgradeDate.HasValue && p.UpgradeDate != DateTime.MinValue ? p.UpgradeDate : null))
                .ForMember(p => p.UpgDuration, m => m.MapFrom(p => p.TemporaryUpgrade.HasValue && p.TemporaryUpgrade.Value && p.UpgradeDate.HasValue && p.UpgradeDate != DateTime.MinValue ? p.UpgradeDuration : -1))
                .ForMember(p => p.AccessLevel, m => m.MapFrom(p => p.AccessLevel))
                .ForMember(p => p.Site, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.SSP, m => m.MapFrom(p => p.Controller))
                .ForMember(p => p.ID, m => m.Ignore())
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.PALUniqueKey));

            // DoorId is bits 25–30 of AccessLevel (mask, then divide by 2^25), and TimeScheduleId
            // is bits 5–16 (mask, then divide by 32). For example, AccessLevel 100663360 yields
            // DoorId 3 and TimeScheduleId 2.
            CreateMap<InternalPrecisionCredentialAccessLevel, PrecisionCredentialAccessLevel>()
                .ForMember(p => p.Address, m => m.MapFrom(new CredentialAccessLevelAddressResolver()))
                .ForMember(p => p.DoorId, m => m.MapFrom(p => (p.AccessLevel & 2113929216) / 33554432))
                .ForMember(p => p.TimeScheduleId, m => m.MapFrom(p => (p.AccessLevel & 131040) / 32))
                .ForMember(p => p.AccessLevelType, m => m.MapFrom(p => AccessLevelType.Precision))
                .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => 0));
        }
    }
}
