/*
 * Maps a Credential onto a SchindlerCard, copying the card ID, number, facility code and format,
 * and fixing Status at 1 and Active at true.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class SchindlerCardMap : Profile
    {
        public SchindlerCardMap()
        {
            // First and last names are read from the destination's Personnel, not from the source,
            // so the target card must already have Personnel set when mapping into it.
            CreateMap<Credential, SchindlerCard>()
                .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCardID))
                .ForMember(p => p.KeyNumber, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.Status, m => m.MapFrom(p => 1))
                .ForMember(p => p.Active, m => m.MapFrom(p => true))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.FirstName, m => m.MapFrom((Credential source, SchindlerCard target, string dest) => target.Personnel.FirstName))
                .ForMember(p => p.LastName, m => m.MapFrom((Credential source, SchindlerCard target, string dest) => target.Personnel.LastName))
                .IgnoreNullValues();
        }
    }
}
