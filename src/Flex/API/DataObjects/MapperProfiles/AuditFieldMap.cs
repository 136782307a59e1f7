/*
 * Registers an AutoMapper mapping from a stored audit field change to the AuditField API object.
 * Most members copy straight across, and the two coded columns are cast to their audit enums.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles;
public class AuditFieldMap : Profile
{
    public AuditFieldMap()
    {
        CreateMap<Flex.EntityFrameworkCore.FlexV2AuditField, AuditField>()
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.TableName, m => m.MapFrom(p => p.TableName))
            .ForMember(p => p.FieldName, m => m.MapFrom(p => p.FieldName))
            .ForMember(p => p.Value, m => m.MapFrom(p => p.Value))
            .ForMember(p => p.OriginalValue, m => m.MapFrom(p => p.OriginalValue))
            .ForMember(p => p.PropertyType, m => m.MapFrom(p => (Flex.Audit.AuditPropertyTypeCode)p.PropertyType))
            .ForMember(p => p.ChangeSource, m => m.MapFrom(p => p.ChangeSource))
            .ForMember(p => p.Operation, m => m.MapFrom(p => (Flex.Audit.AuditFieldOperation)p.Operation))
            .ForMember(p => p.SystemOperation, m => m.MapFrom(p => p.SystemOperation));
    }
}
