/*
 * Converts operator records between the stored entity and the API model in both directions.
 * Reading builds an Operator plus a nested OperatorStatistics from one entity. Writing copies only
 * the editable identity, profile, access, email and name fields back, so counters, credentials and
 * lockout settings on the entity stay as they were.
 */
using AutoMapper;
using Flex.Authorization;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    /// <summary>
    /// An AutoMapper profile whose maps exist only after its constructor has run, so every mapping
    /// rule lives there.
    /// </summary>
    public class OperatorMap : Profile
    {
        /// <summary>
        /// Statistics is mapped from the whole entity, and that relies on the second map below to
        /// fill OperatorStatistics from the same record. Enabled and AllowWebAccess treat any
        /// nonzero number as true: 2 gives true and 0 gives false. LockedOut compares with true, so
        /// only a true value sets it. In the reverse map, every ignored member keeps whatever the
        /// destination entity already holds. IgnoreNullValues also skips null source members, so a
        /// null Email or Name in the model leaves the stored value unchanged and never clears it.
        /// </summary>
        public OperatorMap()
        {
            // From Infrastructure to Conversion
            this.CreateMap<DRARAVANOperator, Operator>()
                .ForMember(p => p.Statistics, m => m.MapFrom(p => p))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Username, m => m.MapFrom(p => p.OperatorUserName))
                .ForMember(p => p.Profile, m => m.MapFrom(p => p.OperatorProfileName))
                .ForMember(p => p.ViewIndex, m => m.MapFrom(p => p.OperatorProfileLevel))
                .ForMember(p => p.Enabled, m => m.MapFrom(p => p.OperatorEnabled != 0))
                .ForMember(p => p.AllowWebAccess, m => m.MapFrom(p => p.OperatorAllowWebUse != 0))
                .ForMember(p => p.Email, m => m.MapFrom(p => p.Email))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                ;
            
            // From Infrastructure to Conversion
            this.CreateMap<DRARAVANOperator, OperatorStatistics>()
                .ForMember(p => p.LockedOut, m => m.MapFrom(p => p.OperatorLockedOut == true))
                .ForMember(p => p.LogonAttempts, m => m.MapFrom(p => p.OperatorAttempts))
                .ForMember(p => p.FailedLogons, m => m.MapFrom(p => p.OperatorFailedLogons))
                .ForMember(p => p.SuccessfulLogons, m => m.MapFrom(p => p.OperatorLogons))
                .ForMember(p => p.Created, m => m.MapFrom(p => p.OperatorCreationDate))
                .ForMember(p => p.LastLogon, m => m.MapFrom(p => p.OperatorLastLogon))
                ;

            // From Conversion to Infrastructure
            this.CreateMap<Operator, DRARAVANOperator>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Profile, m => m.Ignore())
                .ForMember(p => p.OperatorLockedOut, m => m.Ignore())
                .ForMember(p => p.OperatorAttempts, m => m.Ignore())
                .ForMember(p => p.OperatorFailedLogons, m => m.Ignore())
                .ForMember(p => p.OperatorLogons, m => m.Ignore())
                .ForMember(p => p.OperatorCreationDate, m => m.Ignore())
                .ForMember(p => p.OperatorLastLogon, m => m.Ignore())
                .ForMember(p => p.OperatorPassword, m => m.Ignore())
                .ForMember(p => p.OperatorCRC, m => m.Ignore())
                .ForMember(p => p.OperatorFileCheck, m => m.Ignore())
                .ForMember(p => p.OperatorLockout, m => m.Ignore())
                .ForMember(p => p.OperatorLockoutHours, m => m.Ignore())
                .ForMember(p => p.OperatorLogonLimit, m => m.Ignore())
                .ForMember(p => p.OperatorLogonDays, m => m.Ignore())
                .ForMember(p => p.OperatorSettingsInDB, m => m.Ignore())
                .ForMember(p => p.PasswordResetDate, m => m.Ignore())
                .ForMember(p => p.ForceChangePw, m => m.Ignore())
                .ForMember(p => p.OperatorUserName, m => m.MapFrom(p => p.Username))
                .ForMember(p => p.OperatorProfileLevel, m => m.MapFrom(p => p.ViewIndex))
                .ForMember(p => p.OperatorProfileName, m => m.MapFrom(p => p.Profile))
                .ForMember(p => p.OperatorEnabled, m => m.MapFrom(p => p.Enabled))
                .ForMember(p => p.OperatorAllowWebUse, m => m.MapFrom(p => p.AllowWebAccess))
                .ForMember(p => p.Email, m => m.MapFrom(p => p.Email))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .IgnoreNullValues()
                ;
        }
    }
}
