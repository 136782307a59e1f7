/*
 * AutoMapper profile that builds CompanyMember objects from Personnel entities, renaming two
 * properties and deriving a photo flag, a keycard count and a display name.
 */
using System;
using System.Linq;

using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class CompanyMemberMap : Profile
    {
        public CompanyMemberMap()
        {
            CreateMap<Personnel, CompanyMember>()
                .ForMember(p => p.CardholderType, m => m.MapFrom(p => p.PersonnelType))
                .ForMember(p => p.UserId, m => m.MapFrom(p => p.UserID))
                .ForMember(p => p.HasPhoto, m => m.MapFrom(r => r.Photos.Any(p => p.Flags == 3)))
                .ForMember(p => p.CardCount, m => m.MapFrom(r => r.Keycards.Count))
                .ForMember(p => p.FullName, m => m.MapFrom(p =>
                                                    string.IsNullOrEmpty(p.LastName) && !string.IsNullOrEmpty(p.FirstName) ? p.FirstName :
                                                    !string.IsNullOrEmpty(p.LastName) && string.IsNullOrEmpty(p.FirstName) ? p.LastName :
                                                    string.Format("{0}, {1}", p.LastName, p.FirstName)));
        }
    }
}
