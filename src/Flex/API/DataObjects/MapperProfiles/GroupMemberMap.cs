/*
 * Builds the API GroupMember summary from a Personnel entity, deriving a photo flag, a keycard
 * count and a display name.
 */
using AutoMapper;
using System;
using System.Linq;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class GroupMemberMap : Profile
    {
        public GroupMemberMap()
        {
            // HasPhoto is true when any photo has Flags equal to 3. FullName gives "Lee" for last
            // name only, "Ann" for first name only, "Lee, Ann" for both, and ", " when both are
            // empty.
            CreateMap<EntityFrameworkCore.Personnel, GroupMember>()
                .ForMember(p => p.CardholderType, m => m.MapFrom(p => p.PersonnelType))
                .ForMember(p => p.UserId, m => m.MapFrom(p => p.UserID))
                .ForMember(p => p.HasPhoto, m => m.MapFrom(r => r.Photos.Any(p => p.Flags == 3)))
                .ForMember(p => p.CardCount, m => m.MapFrom(r => r.Keycards.Count))
                .ForMember(p => p.FullName, m => m.MapFrom(p => string.IsNullOrEmpty(p.LastName) && !string.IsNullOrEmpty(p.FirstName) ? p.FirstName : !string.IsNullOrEmpty(p.LastName) && string.IsNullOrEmpty(p.FirstName) ? p.LastName : $"{p.LastName}, {p.FirstName}"));
        }
    }
}
