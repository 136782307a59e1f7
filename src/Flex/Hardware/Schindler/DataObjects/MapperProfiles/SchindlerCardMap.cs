/*
 * Registers AutoMapper conversions that turn Credential and Keycard records into the card type
 * stored through EntityFrameworkCore and into the unqualified SchindlerCard type, plus a plain
 * two-way map between those two card types. All maps are declared in the constructor and take
 * effect once the profile is added to an AutoMapper configuration.
 */
using System;

using AutoMapper;

using Flex.API.DataObjects;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles;

public class SchindlerCardMap : Profile
{
    public SchindlerCardMap()
    {
        // Credential has no status or active flag of its own, so every card mapped from it gets
        // Status 1 and Active true, whatever the source holds.
        CreateMap<Credential, EntityFrameworkCore.SchindlerCard>()
            .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCardID))
            .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.CardNumber))
            .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
            .ForMember(p => p.Status, m => m.MapFrom(p => 1))
            .ForMember(p => p.Active, m => m.MapFrom(p => true))
            .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
            .ForMember(p => p.FirstName, m => m.MapFrom((source, target, dest) =>
            {
                // The second lambda parameter is the destination card, so the name is read from
                // the Personnel already on the target; a new card with no Personnel yields null
                // here.
                return target.Personnel?.FirstName;
            }))
            .ForMember(p => p.LastName, m => m.MapFrom((source, target, dest) =>
            {
                return target.Personnel?.LastName;
            }))
            .IgnoreNullValues();

        // Status takes the Keycard's Active value. AutoMapper null-guards these expression
        // mappings, so a Keycard without Personnel leaves the name and department fields at their
        // defaults. A null CreateDate or LastChangeDate is replaced by the local clock at mapping
        // time, so neither timestamp is null on the result.
        CreateMap<Keycard, EntityFrameworkCore.SchindlerCard>()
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

        // Applies the same member rules as the map above, but targets the unqualified
        // SchindlerCard type. Edit both maps together to keep the two card shapes in step.
        CreateMap<Keycard, SchindlerCard>()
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

        // These two maps have no custom rules, so members are copied by matching names in both
        // directions.
        CreateMap<EntityFrameworkCore.SchindlerCard, SchindlerCard>();
        CreateMap<SchindlerCard, EntityFrameworkCore.SchindlerCard>();
    }
}
