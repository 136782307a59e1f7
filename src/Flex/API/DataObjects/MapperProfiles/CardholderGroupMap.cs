/*
 * Configures AutoMapper conversions between the Group entity and CardholderGroup, in both
 * directions. Group entities and Composite.CardholderGroup values, which pair a Group with a
 * separate Count, both map to CardholderGroup. A reverse map turns a CardholderGroup back into a
 * Group.
 */
using AutoMapper;
using Flex.API.DataObjects.Composite;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class CardholderGroupMap: Profile
    {
        public CardholderGroupMap()
        {
            // The entity fields listed in this map have no CardholderGroup counterpart.
            // DoNotValidate keeps them from failing AutoMapper's source-member configuration
            // validation.
            CreateMap<Group, CardholderGroup>()
                .ForSourceMember(p => p.Activation, p => p.DoNotValidate())
                .ForSourceMember(p => p.Deactivation, p => p.DoNotValidate())
                .ForSourceMember(p => p.EscortCode, p => p.DoNotValidate())
                .ForSourceMember(p => p.GroupIcon, p => p.DoNotValidate())
                .ForSourceMember(p => p.GroupOwnerMask, p => p.DoNotValidate())
                .ForSourceMember(p => p.GroupType, p => p.DoNotValidate())
                .ForSourceMember(p => p.RightsMask, p => p.DoNotValidate())
                .ForSourceMember(p => p.SubGroupType, p => p.DoNotValidate())
                .ForSourceMember(p => p.TSDefault, p => p.DoNotValidate())
                .ForMember(p => p.Description, m => m.MapFrom(p => p.GroupDescription))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.GroupName))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.TenantId, m => m.MapFrom(p=>p.GroupRestrictions))
                .ForMember(p => p.MemberCount, m => m.MapFrom(p => p.UserGroups.Count));

            // The source here is the Composite type, and its Count supplies MemberCount instead of
            // UserGroups. All other values are read through its nested Group.
            CreateMap<Flex.API.DataObjects.Composite.CardholderGroup, CardholderGroup>()
                .ForMember(p => p.MemberCount, m => m.MapFrom(p => p.Count))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Group.GroupDescription))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Group.GroupName))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.Group.UniqueKey))
                .ForMember(p => p.TenantId, m => m.MapFrom(p => p.Group.GroupRestrictions));

            // MemberCount is derived and has no column on Group, so it is not validated as an
            // unmapped source. Every Group member absent from the DTO is ignored, so mapping onto
            // an existing entity leaves those members unchanged.
            CreateMap<CardholderGroup, Group>().ForSourceMember(p => p.MemberCount, p => p.DoNotValidate())
                .ForMember(p => p.UserGroups, p => p.Ignore())
                .ForMember(p => p.GroupType, p => p.Ignore())
                .ForMember(p => p.GroupIcon, p => p.Ignore())
                .ForMember(p => p.GroupOwnerMask, p => p.Ignore())
                .ForMember(p => p.SubGroupType, p => p.Ignore())
                .ForMember(p => p.RightsMask, p => p.Ignore())
                .ForMember(p => p.EscortCode, p => p.Ignore())
                .ForMember(p => p.Activation, p => p.Ignore())
                .ForMember(p => p.Deactivation, p => p.Ignore())
                .ForMember(p => p.TSDefault, p => p.Ignore())
                .ForMember(p => p.GroupDescription, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.GroupName, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.GroupRestrictions, m => m.MapFrom(p => p.TenantId)).IgnoreNullValues();

        }
    }
}
