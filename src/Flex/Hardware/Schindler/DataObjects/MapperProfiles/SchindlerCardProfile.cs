/*
 * Registers a two-way AutoMapper conversion between the stored SchindlerCardsProfile entity and
 * the DataObjects card profile, matching members by name only.
 */
namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles;

using AutoMapper;
using EntityFrameworkCore = Flex.EntityFrameworkCore;

public class SchindlerCardProfile : Profile
{
    public SchindlerCardProfile()
    {
        CreateMap<EntityFrameworkCore.SchindlerCardsProfile, DataObjects.SchindlerCardProfile>();
        CreateMap<DataObjects.SchindlerCardProfile, EntityFrameworkCore.SchindlerCardsProfile>();
    }
}
