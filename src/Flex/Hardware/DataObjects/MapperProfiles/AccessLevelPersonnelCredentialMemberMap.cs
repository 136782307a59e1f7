/*
 * Declares an AutoMapper profile that maps AccessLevelPersonnelCredentialMember to
 * AccessLevelPersonnelCredentialItem, with six members configured explicitly. It takes effect once
 * the profile is added to a mapper configuration.
 */
using AutoMapper;
using Flex.Hardware.Mercury.DataObjects;

            namespace Flex.Hardware.DataObjects.MapperProfiles;

            /// <summary>
            /// Class AccessLevelPersonnelCredentialMemberMap.
            /// Implements the <see cref="Profile" />
            /// </summary>
            /// <seealso cref="Profile" />
            public class AccessLevelPersonnelCredentialMemberMap : Profile
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="AccessLevelPersonnelCredentialMemberMap"/> class.
                /// </summary>
                public AccessLevelPersonnelCredentialMemberMap()
                {
                    // Each ForMember fills a destination member from the source member of the same
                    // name. Destination members not listed here are left to AutoMapper's
                    // name-matching convention.
                    CreateMap<AccessLevelPersonnelCredentialMember, AccessLevelPersonnelCredentialItem>()
                        .ForMember(p => p.Active, m => { m.MapFrom(p => p.Active); })
                        .ForMember(p => p.CardType, m => { m.MapFrom(p => p.CardType); })
                        .ForMember(p => p.LegacyCardNumber, m => { m.MapFrom(p => p.LegacyCardNumber); })
                        .ForMember(p => p.CardholderType, m => { m.MapFrom(p => p.CardholderType); })
                        .ForMember(p => p.PersonnelKey, m => { m.MapFrom(p => p.PersonnelKey); })
                        .ForMember(p => p.CredentialKey, m => { m.MapFrom(p => p.CredentialKey); });
                }
            }
