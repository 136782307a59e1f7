/*
 * Defines AutoMapper maps that turn an API credential or a database Keycard into a SchindlerCard
 * or a Credential data object, and converts between SchindlerCard and Credential. AutoMapper
 * collects these maps when the profile is registered, and the mapper then applies the matching map
 * to each source and destination type pair. The maps from Keycard spell out each member because
 * the source uses different names, such as KeycardID and LastChangeDate, and reaches through
 * Personnel for names and department.
 */
using AutoMapper;
using System;
using System.Collections.Generic;

namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles
{
    public class CredentialMap : Profile
    {
        public CredentialMap()
        {
            // Cards built from an API credential are always written with Status 1 and Active true,
            // whatever the source carries.
            CreateMap<API.DataObjects.Credential, EntityFrameworkCore.SchindlerCard>()
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCardID))
                .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.Status, m => m.MapFrom(p => 1))
                .ForMember(p => p.Active, m => m.MapFrom(p => true))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.FirstName, m => m.MapFrom((source,target,dest) => target.Personnel?.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom((source,target,dest)  => target.Personnel?.LastName))
                .IgnoreNullValues();

            // Keycard's Active value feeds Status, and a missing CreateDate or LastChangeDate
            // becomes the local time at the moment of mapping, so the same row gives different
            // dates on each call.
            CreateMap<EntityFrameworkCore.Keycard, EntityFrameworkCore.SchindlerCard>()
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeycardID))
                .ForMember(p => p.UserId, m => m.MapFrom(p => p.UserID))
                .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.KeyNumber))
                .ForMember(p => p.StartDate, m => m.MapFrom(p => p.StartDate))
                .ForMember(p => p.StopDate, m => m.MapFrom(p => p.StopDate))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.Status, m => m.MapFrom(p => p.Active))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.Personnel.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.Personnel.LastName))
                .ForMember(p => p.Department, m => m.MapFrom(p => p.Personnel.Department))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.CreateDate, m => m.MapFrom(p => p.CreateDate.GetValueOrDefault(DateTime.Now)))
                .ForMember(p => p.LastUpdateDate, m => m.MapFrom(p => p.LastChangeDate.GetValueOrDefault(DateTime.Now)));

            // This member list is kept identical to the Keycard-to-SchindlerCard map, so both
            // targets receive the same values.
            CreateMap<EntityFrameworkCore.Keycard, Credential>()
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeycardID))
                .ForMember(p => p.UserId, m => m.MapFrom(p => p.UserID))
                .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.KeyNumber))
                .ForMember(p => p.StartDate, m => m.MapFrom(p => p.StartDate))
                .ForMember(p => p.StopDate, m => m.MapFrom(p => p.StopDate))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.Status, m => m.MapFrom(p => p.Active))
                .ForMember(p => p.FirstName, m => m.MapFrom(p => p.Personnel.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom(p => p.Personnel.LastName))
                .ForMember(p => p.Department, m => m.MapFrom(p => p.Personnel.Department))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.CreateDate, m => m.MapFrom(p => p.CreateDate.GetValueOrDefault(DateTime.Now)))
                .ForMember(p => p.LastUpdateDate, m => m.MapFrom(p => p.LastChangeDate.GetValueOrDefault(DateTime.Now)));

            // Maps in both directions with no member rules and rely on members matching by name.
            CreateMap<EntityFrameworkCore.SchindlerCard, Credential>();

            CreateMap<Credential, EntityFrameworkCore.SchindlerCard>();
        }
    }
}
