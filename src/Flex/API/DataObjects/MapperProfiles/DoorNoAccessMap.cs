/*
 * Converts door-no-access records both ways between the Entity Framework composite and the API
 * data object using AutoMapper. The composite-to-DTO map copies the cardholder, card and start
 * fields and renames three of them. The reverse map sends the same fields back, skips the
 * composite's UserId, and ends with IgnoreNullValues.
 */
namespace Flex.API.DataObjects.MapperProfiles;
using AutoMapper;
using Flex.EntityFrameworkCore.Composites;

public class DoorNoAccessMap : Profile
{
    /// <summary>
    /// Three pairs are renamed: KeyCard/KeyCardId, CardholderType/PersonnelType and
    /// Start/StartDate. A field added to either class needs a matching ForMember in both maps.
    /// UserId is ignored, so mapping a DTO onto an existing composite leaves its UserId as it was,
    /// and on a new composite it keeps its default.
    /// </summary>
    public DoorNoAccessMap()
    {
        // From Composite To DTO
        CreateMap<DoorNoAccess, Flex.API.DataObjects.DoorNoAccess>()
            .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
            .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.CardNumber))
            .ForMember(p => p.CardType, m => m.MapFrom(p => p.CardType))
            .ForMember(p => p.EmployeeId, m => m.MapFrom(p => p.EmployeeId))
            .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
            .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
            .ForMember(p => p.KeyCard, m => m.MapFrom(p => p.KeyCardId))
            .ForMember(p => p.CardholderType, m => m.MapFrom(p => p.PersonnelType))
            .ForMember(p => p.Start, m => m.MapFrom(p => p.StartDate));
   
        // From DTO To Composite, without updating null values.
        CreateMap<Flex.API.DataObjects.DoorNoAccess, DoorNoAccess>()
            .ForMember(p => p.UserId, m => m.Ignore())
            .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.PersonnelKey))
            .ForMember(p => p.LastName, m => m.MapFrom(p => p.LastName))
            .ForMember(p => p.FirstName, m => m.MapFrom(p => p.FirstName))
            .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.CardNumber))
            .ForMember(p => p.CardType, m => m.MapFrom(p => p.CardType))
            .ForMember(p => p.EmployeeId, m => m.MapFrom(p => p.EmployeeId))
            .ForMember(p => p.KeyCardId, m => m.MapFrom(p => p.KeyCard))
            .ForMember(p => p.PersonnelType, m => m.MapFrom(p => p.CardholderType))
            .ForMember(p => p.StartDate, m => m.MapFrom(p => p.Start))
            .IgnoreNullValues();
    }
}
