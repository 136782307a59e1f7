/*
 * An AutoMapper profile that turns an access-level group credential member into an access-level
 * personnel credential item, copying six properties with matching names.
 */
using AutoMapper;

using Flex.Common.Extensions;
using Flex.Hardware;
using Flex.Hardware.DataObjects;

using Newtonsoft.Json;


namespace Flex.Hardware.Axis.DataObjects.MapperProfiles
{
    #region Mappers

    public class AccessLevelGroupCredentialMemberMap : Profile
    {
        public AccessLevelGroupCredentialMemberMap()
        {
            // Each pairing is spelled out even though the names match. Any destination member not
            // listed here still falls back to AutoMapper's same-name convention.
            CreateMap<AccessLevelGroupCredentialMember, AccessLevelPersonnelCredentialItem>()
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(m => m.PersonnelKey))
                .ForMember(p => p.Active, m => m.MapFrom(m => m.Active))
                .ForMember(p => p.CardType, m => m.MapFrom(m => m.CardType))
                .ForMember(p => p.CredentialKey, m => m.MapFrom(m => m.CredentialKey))
                .ForMember(p => p.LegacyCardNumber, m => m.MapFrom(m => m.LegacyCardNumber))
                .ForMember(p => p.CardholderType, m => m.MapFrom(m => m.CardholderType));
        }
    }

    #endregion Mappers
}
