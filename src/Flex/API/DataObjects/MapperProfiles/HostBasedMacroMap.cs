/*
 * Defines AutoMapper mappings in both directions between the Entity Framework host-based macro
 * entity and the API object, renaming the key and converting the type between an integer and an
 * enum.
 */
using AutoMapper;
using Flex.API.DataObjects.Enumerations;
using Flex.EntityFrameworkCore;
using EFC = Flex.EntityFrameworkCore;


namespace Flex.API.DataObjects.MapperProfiles
{
    public class HostBasedMacroMap : Profile
    {
        public HostBasedMacroMap()
        {
            // The entity's integer ObjectType is cast straight to the enum, so a stored value
            // outside the enum still maps without error.
            CreateMap<EFC.HostBasedMacro, HostBasedMacro>()
                .IgnoreNullValues()
                .ForMember(
                    p => p.Id,
                    m => m.MapFrom(p => p.HostMacroID))
                .ForMember(
                    p => p.Type,
                    m => m.MapFrom(p => (HostBasedMacroType)p.ObjectType)
                );

            CreateMap<HostBasedMacro, EFC.HostBasedMacro>()
                .IgnoreNullValues()
                .ForMember(
                    p => p.HostMacroID,
                    m => m.Ignore())
                .ForMember(
                    p => p.ObjectType,
                    m => m.MapFrom(p => (int)p.Type));
        }
    }
}
