/*
 * Registers an AutoMapper mapping from a stored audit detail to the AuditDetail API object,
 * copying each member directly.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles;
public class AuditDetailMap : Profile
{
    public AuditDetailMap()
    {
        CreateMap<FlexV2AuditDetail, AuditDetail>()
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
            .ForMember(p => p.Value, m => m.MapFrom(p => p.Value))
            .ForMember(p => p.Index, m => m.MapFrom(p => p.Index))
            .ForMember(p => p.PropertyType, m => m.MapFrom(p => (Flex.Audit.AuditPropertyTypeCode)p.PropertyType));
    }
}
