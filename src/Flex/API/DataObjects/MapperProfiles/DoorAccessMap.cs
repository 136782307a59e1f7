/*
 * AutoMapper profile that converts door-access records between the database composite shape and
 * the API shape, in both directions. Most members copy across by the same name. Five are renamed:
 * StartDate/Start, StopDate/Stop, ALDescription/AccessLevelDescription,
 * CalcTimeSchedule/TimeSchedule, and TenantId/Tenant. The return map deliberately leaves tenant
 * and user identity untouched.
 */
using AutoMapper;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class DoorAccessMap : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the profile is added to a mapper configuration, so
        /// both maps below exist only after that registration.
        /// </summary>
        public DoorAccessMap()
        {
            // Read direction from the database composite to the API object. The database's
            // TenantId is exposed as Tenant, and the calculated CalcTimeSchedule is exposed as
            // TimeSchedule. Any member not listed here still follows AutoMapper's default
            // same-name matching.
            CreateMap<Flex.EntityFrameworkCore.Composites.DoorAccess, API.DataObjects.DoorAccess>()
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.CardType, m => m.MapFrom(p => p.CardType))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCardId))
                .ForMember(p => p.AccessLevel, m => m.MapFrom(p => p.AccessLevel))
                .ForMember(p => p.Start, m => m.MapFrom(p => p.StartDate))
                .ForMember(p => p.AccessLevelDescription, m => m.MapFrom(p => p.ALDescription))
                .ForMember(p => p.CardActive, m => m.MapFrom(p => p.CardActive))
                .ForMember(p => p.Department, m => m.MapFrom(p => p.Department))
                .ForMember(p => p.Stop, m => m.MapFrom(p => p.StopDate))
                .ForMember(p => p.GroupId, m => m.MapFrom(p => p.GroupId))
                .ForMember(p => p.IsPrecision, m => m.MapFrom(p => p.IsPrecision))
                .ForMember(p => p.IsTemporary, m => m.MapFrom(p => p.IsTemporary))
                .ForMember(p => p.Location, m => m.MapFrom(p => p.Location))
                .ForMember(p => p.Tenant, m => m.MapFrom(p => p.TenantId))
                .ForMember(p => p.Title, m => m.MapFrom(p => p.Title))
                .ForMember(p => p.TimeSchedule, m => m.MapFrom(p => p.CalcTimeSchedule));
            
            // Write direction from the API object back to the composite. TenantId and UserId are
            // ignored, so a client-supplied object can never set them. When mapping onto an
            // existing entity, those values stay as they were. On a new entity they keep their
            // defaults and must be assigned by the caller. The API's Tenant value is never read
            // back.
            CreateMap<API.DataObjects.DoorAccess, Flex.EntityFrameworkCore.Composites.DoorAccess>()
                .ForMember(p => p.TenantId, m => m.Ignore())
                .ForMember(p => p.UserId, m => m.Ignore())
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.CardType, m => m.MapFrom(p => p.CardType))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCardId))
                .ForMember(p => p.AccessLevel, m => m.MapFrom(p => p.AccessLevel))
                .ForMember(p => p.StartDate, m => m.MapFrom(p => p.Start))
                .ForMember(p => p.ALDescription, m => m.MapFrom(p => p.AccessLevelDescription))
                .ForMember(p => p.CardActive, m => m.MapFrom(p => p.CardActive))
                .ForMember(p => p.Department, m => m.MapFrom(p => p.Department))
                .ForMember(p => p.StopDate, m => m.MapFrom(p => p.Stop))
                .ForMember(p => p.GroupId, m => m.MapFrom(p => p.GroupId))
                .ForMember(p => p.IsPrecision, m => m.MapFrom(p => p.IsPrecision))
                .ForMember(p => p.IsTemporary, m => m.MapFrom(p => p.IsTemporary))
                .ForMember(p => p.Location, m => m.MapFrom(p => p.Location))
                .ForMember(p => p.Title, m => m.MapFrom(p => p.Title))
                .ForMember(p => p.CalcTimeSchedule, m => m.MapFrom(p => p.TimeSchedule))
                .IgnoreNullValues();
        }
    }
}
