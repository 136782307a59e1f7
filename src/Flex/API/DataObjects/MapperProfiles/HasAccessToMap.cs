/*
 * Maps the HasAccessTo composite row, which carries personnel, credential, door, controller,
 * access level and time schedule fields, to the API HasAccessTo object and back. Several members
 * change name on the way, such as Site to Driver, SSPAccessLevel to ControllerAccessLevel and
 * KeyNumber to CardNumber.
 */
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Liquid;
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Flex.API.Services;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class HasAccessToMap : Profile
    {
        public HasAccessToMap()
        {
            // Tenant falls back to 1 when TenantID is null, so a row with no tenant reports tenant
            // 1, while a row with TenantID 4 reports 4.
            CreateMap<Flex.EntityFrameworkCore.Composites.HasAccessTo, DataObjects.HasAccessTo>()
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
                .ForMember(p => p.Driver, m => m.MapFrom(p => p.Site))
                .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerKey))
                .ForMember(p => p.ControllerAccessLevel, m => m.MapFrom(p => p.SSPAccessLevel))
                .ForMember(p => p.DoorKey, m => m.MapFrom(p => p.DoorKey))
                .ForMember(p => p.TimeSchedule, m => m.MapFrom(p => p.TimeSchedule))
                .ForMember(p => p.Address, m => m.MapFrom(p => p.Address))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.AccessLevelDescription, m => m.MapFrom(p => p.ALDescription))
                .ForMember(p => p.TimeScheduleDescription, m => m.MapFrom(p => p.TSDesc))
                .ForMember(p => p.CredentialKey, m => m.MapFrom(p => p.CredentialKey))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.KeyNumber))
                .ForMember(p => p.AccessLevelId, m => m.MapFrom(p => p.AccessLevelId))
                .ForMember(p => p.Tenant, m => m.MapFrom(p => p.TenantID.GetValueOrDefault(1)))
                .ForMember(p => p.Elevator, m => m.MapFrom(p => p.Elevator))
                .ForMember(p => p.AccessLevelAddress, m => m.MapFrom(p => p.ALAddr))
                .ForMember(p => p.IsPrecision, m => m.MapFrom(p => p.IsPrecision))
                .ForMember(p => p.IconType, m => m.MapFrom(p => p.IconType))
                .IgnoreNullValues()
                ;
            // The reverse map lists no renames, so AutoMapper fills only the members it can match
            // by name. TenantID is never set from the API object, so a Tenant value that was
            // defaulted on the way out does not flow back.
            CreateMap<DataObjects.HasAccessTo, Flex.EntityFrameworkCore.Composites.HasAccessTo>()
                .ForMember(p => p.TenantID, p => p.Ignore())
                .IgnoreNullValues()
                ;

        }
    }
}
