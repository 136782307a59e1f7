/*
 * Builds AccessLevelGroup objects from two different source records, AccessLevelGroups and Group,
 * each with its own member rules. Null source values fall back to zero or false, so the result
 * always has values in its non-nullable fields.
 */
using Flex.API.DataObjects.Enumerations;
using AutoMapper;
using Flex.API.DataObjects.Composite;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class AccessLevelGroupMap : Profile
    {
        public AccessLevelGroupMap()
        {
            // Only the members listed here get explicit rules. GroupType, RightsMask and
            // SecurityLevel become 0 when the source is null, and CanAssign becomes false.
            CreateMap<AccessLevelGroups, AccessLevelGroup>()
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.GroupType, m => m.MapFrom(p => (AccessLevelType) ((p.GroupType) ?? 0)))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => ((p.UniqueKey) ?? 0)))
                .ForMember(p => p.RightsMask, m => m.MapFrom(p => ((p.RightsMask) ?? 0)))
                .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => (Privileges.Enumerators.SecurityLevel) ((p.SecurityLevel) ?? 0)))
                .ForMember(p => p.CanAssign, m => m.MapFrom(p => ((p.CanAssign) ?? false)));

            // CanAssign is ignored, so it stays null for this source. SecurityLevel is read from
            // bits 20–31 of RightsMask: dividing by 1048576 (2^20) and masking with 4095 keeps 12
            // bits. For example, a RightsMask of 3145733 (3 × 1048576 + 5) gives a SecurityLevel
            // of 3.
            CreateMap<Group, AccessLevelGroup>()
                .ForMember(p => p.CanAssign, m => m.Ignore()) //property only exists in composite, but we need defferent operators
                .ForMember(p => p.Description, m => m.MapFrom(p => (p.GroupDescription)))
                .ForMember(p => p.GroupType, m => m.MapFrom(p => (AccessLevelType)(p.SubGroupType)))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.GroupName))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => (p.UniqueKey) ))
                .ForMember(p => p.GroupId, m => m.MapFrom(p => (p.GroupID) ))
                .ForMember(p => p.RightsMask, m => m.MapFrom(p => (p.RightsMask) ))
                .ForMember(p => p.SecurityLevel, m => m.MapFrom(p => ((Privileges.Enumerators.SecurityLevel)((p.RightsMask / 1048576) & 4095) )))
                .ForMember(p => p.Escort, m => m.MapFrom(p => ((Escort)p.EscortCode)))
                .ForMember(p => p.Activation, m => m.MapFrom(p => p.Activation))
                .ForMember(p => p.Deactivation, m => m.MapFrom(p => p.Deactivation));
        }
    }
}
