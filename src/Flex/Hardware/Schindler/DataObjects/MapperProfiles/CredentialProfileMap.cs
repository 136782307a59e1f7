/*
 * Registers AutoMapper maps both ways between the SchindlerCardsProfile entity and the
 * CredentialProfile data object, matching members by name only.
 */
using AutoMapper;

namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles
{
    public class CredentialProfileMap : Profile
    {
        public CredentialProfileMap()
        {
            CreateMap<Flex.EntityFrameworkCore.SchindlerCardsProfile, Flex.Hardware.Schindler.DataObjects.CredentialProfile>();

            CreateMap<Flex.Hardware.Schindler.DataObjects.CredentialProfile, Flex.EntityFrameworkCore.SchindlerCardsProfile>();
        }
    }
}
