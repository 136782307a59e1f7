/*
 * Registers an AutoMapper mapping that turns a stored audit record into the summary Audit API
 * object. Scalar members copy across, while the related rows are reduced to one extracted value,
 * two counts and a list of child keys.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles;
public class AuditMap : Profile
{
    public AuditMap()
    {
        CreateMap<FlexV2Audit, Audit>()
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.AuditDateTime, m => m.MapFrom(p => p.AuditDateTime))
            .ForMember(p => p.AuditAction, m => m.MapFrom(p => (Flex.Audit.AuditAction)p.AuditAction))
            .ForMember(p => p.OperatorName, m => m.MapFrom(p => p.OperatorName))
            .ForMember(p => p.AdminLevel, m => m.MapFrom(p => p.AdminLevel))
            .ForMember(p => p.Action, m => m.MapFrom(p => p.Details.FirstOrDefault(d => d.Name == "Action").Value))
            .ForMember(p => p.Source, m => m.MapFrom(p => p.Source))
            .ForMember(p => p.ParentAction, m => m.MapFrom(p => p.ParentAction))
            .ForMember(p => p.DateCreated, m => m.MapFrom(p => p.DateCreated))
            .ForMember(p => p.OperatorId, m => m.MapFrom(p => p.OperatorId))
            .ForMember(p => p.DetailCount, m => m.MapFrom(p => p.Details.Count))
            .ForMember(p => p.FieldCount, m => m.MapFrom(p => p.Fields.Count))
            .ForMember(p => p.ChildActions, m => m.MapFrom(p => p.Children.Select(s => s.UniqueKey)));
    }
}
