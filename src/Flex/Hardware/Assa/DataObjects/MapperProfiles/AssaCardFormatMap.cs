/*
 * Tells AutoMapper how to turn a DSRCardFormat database row into an AssaCardFormat, renaming the
 * shortened column names.
 */
using AutoMapper;

namespace Flex.Hardware.Assa.DataObjects.MapperProfiles;

public class AssaCardFormatMap : Profile
{
    public AssaCardFormatMap()
    {
        // Id is filled from DSRCredentialType, so the credential type serves as the format's
        // identifier.
        CreateMap<EntityFrameworkCore.DSRCardFormat, AssaCardFormat>()
            .ForMember(p => p.Id, m => m.MapFrom(p => p.DSRCredentialType))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.MaxCardValue, m => m.MapFrom(p => p.MaxCardValue))
            .ForMember(p => p.MaxFacilityValue, m => m.MapFrom(p => p.MaxFacValue))
            .ForMember(p => p.DefaultFacilityCode, m => m.MapFrom(p => p.DefFacCode))
            .IgnoreNullValues();
    }
}
