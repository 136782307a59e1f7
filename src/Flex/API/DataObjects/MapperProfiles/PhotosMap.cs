/*
 * AutoMapper profile that converts photos between the database entity and the API object in both
 * directions. Reading from the entity unpacks the bitmask in Flags into five booleans. Writing
 * back packs those booleans into Flags again, starting from the entity's current Flags value.
 * Identity, ownership and naming columns are left alone, and null source members do not overwrite
 * the entity.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Flex.API.DataObjects.MapperProfiles.Resolvers;
using Flex.API.Helpers;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class PhotosMap : Profile
    {
        public PhotosMap()
        {
            IUrlHelper urlHelper = null;

            // Each boolean tests one bit of Flags: 1, 2, 4, 8 and 16. For example, Flags = 6 gives
            // Default false (6 & 1 = 0), Display true ((6 & 2) / 2 = 1), Signature true ((6 & 4) /
            // 4 = 1), and Biometric and Badge false.
            this.CreateMap<EntityFrameworkCore.Photo, Photo>()
                .ForSourceMember(p => p.PhotoName, m => m.DoNotValidate())
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.Personnel.UniqueKey))
                .ForMember(p => p.Index, m => m.MapFrom(p => p.PhotoIndex))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.PhotoId, m => m.MapFrom(p => p.PhotoID))
                .ForMember(p => p.Default, m => m.MapFrom(p => (p.Flags & 1) == 1))
                .ForMember(p => p.Display, m => m.MapFrom(p => ((p.Flags & 2) / 2) == 1))
                .ForMember(p => p.Signature, m => m.MapFrom(p => ((p.Flags & 4) / 4) == 1))
                .ForMember(p => p.Biometric, m => m.MapFrom(p => ((p.Flags & 8) / 8) == 1))
                .ForMember(p => p.Badge, m => m.MapFrom(p => ((p.Flags & 16) / 16) == 1))
                .ForMember(p => p.Url, m =>
                {
                    m.MapFrom<PhotoUrlResolver>();
                    m.MapFrom(p => urlHelper.Link("PhotoGet", new { uniqueKey = p.UniqueKey }));
                });

            // Keys, tenant, rights and the Personnel link are ignored, so mapping onto a loaded
            // entity keeps the values already stored there.
            this.CreateMap<Photo, EntityFrameworkCore.Photo>()
                .ForMember(p => p.UserID, m => m.Ignore())
                .ForMember(p => p.PhotoID, m => m.Ignore())
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.PhotoName, m => m.Ignore())
                .ForMember(p => p.PhotoIndex, m => m.Ignore())
                .ForMember(p => p.TenantID, m => m.Ignore())
                .ForMember(p => p.RightsMask, m => m.Ignore())
                .ForMember(p => p.Personnel, m => m.Ignore())
                .ForMember(p => p.Flags, m => m.MapFrom((Photo source, EntityFrameworkCore.Photo target, int? dest) =>
                {
                    // The flags object is built from dest, the entity's current Flags, which may
                    // be null, before the five booleans are set.
                    var flags = new DRARAVANPhotoFlags(dest)
                    {
                        Default = source.Default,
                        Display = source.Display,
                        Signature = source.Signature,
                        Biometric = source.Biometric,
                        Badge = source.Badge,
                    };
                    // Whatever ToInt returns becomes the entity's new Flags value.
                    return flags.ToInt();
                }))

                .IgnoreNullValues();
        }

    }
}
