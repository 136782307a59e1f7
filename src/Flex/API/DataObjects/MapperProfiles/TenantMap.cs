/*
 * Maps tenants both ways between the Entity Framework entity and the API data object. Entity to
 * API copies the archive profile name, description, name and ID under the API's member names. API
 * to entity copies the same fields back except the ID, and sets the rights mask and group to zero.
 */
using AutoMapper;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class TenantMap : Profile
    {
        public TenantMap()
        {
            CreateMap<Flex.EntityFrameworkCore.Tenant, Flex.API.DataObjects.Tenant>()
                .ForSourceMember(p => p.TenantGroup, m => { m.DoNotValidate(); })
                .ForSourceMember(p => p.RightsMask, m => { m.DoNotValidate(); })
                .ForMember(p => p.ArchiveProfile, m =>
                     {
                         m.MapFrom(p => p.ArchProfileName);
                     })
                .ForMember(p => p.Description, m =>
                 {
                     m.MapFrom(p => p.Description);
                 })
                .ForMember(p => p.Name, m =>
                {
                    m.MapFrom(p => p.TenantName);
                })
                 .ForMember(p => p.UniqueId, m =>
                 {
                     m.MapFrom(p => p.TenantID);
                 })
                ;

            CreateMap<Flex.API.DataObjects.Tenant, Flex.EntityFrameworkCore.Tenant>()
                .ForMember(p => p.ArchProfileName, m =>
                {
                    m.MapFrom(p => p.ArchiveProfile);
                })
                .ForMember(p => p.Description, m =>
                {
                    m.MapFrom(p => p.Description);
                })
                .ForMember(p => p.TenantName, m =>
                {
                    m.MapFrom(p => p.Name);
                })
                .ForMember(p => p.RightsMask, m =>
              {
                  // Every incoming API tenant produces a RightsMask of 0, whatever the entity held
                  // before.
                  m.MapFrom(p => 0);
              })
                .ForMember(p => p.TenantGroup, m =>
                {
                    m.MapFrom(p => 0);
                })
                .ForMember(p => p.TenantID, m =>
                {
                    // UniqueId is never written back, so mapping onto an existing entity leaves
                    // its TenantID key as it was.
                    m.Ignore();
                })
                .IgnoreNullValues()
                ;
        }
    }
}
