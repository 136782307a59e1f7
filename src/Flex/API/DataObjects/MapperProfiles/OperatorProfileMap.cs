/*
 * Converts between the stored operator profile entity and the OperatorProfile object in both
 * directions with AutoMapper. Reading renames columns, swaps admin levels 1 and 3, counts members,
 * lists tenants and decodes the rights bytes through Rights. Writing maps name, path and admin
 * level back, along with same-named members.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Privileges;

namespace Flex.API.DataObjects.MapperProfiles;
public class OperatorProfileMap : Profile
{
    /// <summary>
    /// Both maps swap admin levels 1 and 3 and pass any other level through, so a level survives a
    /// round trip: stored 1 reads as 3 and writes back as 1, and stored 2 stays 2. In the write
    /// map, IgnoreNullValues keeps a null source value from overwriting the entity's value.
    /// </summary>
    public OperatorProfileMap()
    {
        // Captured by the rights expression below; while false, profiles always carry decoded
        // rights.
        bool excludeRights = false;

        CreateMap<DRARAVANOperatorProfile, OperatorProfile>()
          .ForMember(p => p.Name, m => m.MapFrom(p => p.OperatorProfileName)
            ).ForMember(p => p.AdminLevel, m => m.MapFrom(p => p.OperatorAdminLevel == 1 ? 3 : p.OperatorAdminLevel == 3 ? 1 : p.OperatorAdminLevel)
            ).ForMember(p => p.ActiveDirectoryPath, m => m.MapFrom(p => p.ADPath)
            ).ForMember(p => p.MemberCount, m => m.MapFrom(r => r.Operators.Count)
            ).ForMember(p => p.Rights, m => m.MapFrom(p => excludeRights ? EmptyRights(p.OperatorRights) : Rights(p.OperatorRights))
            ).ForMember(p => p.Tenants, m => m.MapFrom(p => p.Tenants.Select(s => s.OperatorTenant))
            );

        // Saving never writes members, rights, tenants or the listed spare and display columns, so
        // existing stored values stay as they are.
        CreateMap<OperatorProfile, DRARAVANOperatorProfile>()
          .ForSourceMember(p => p.Tenants, m => m.DoNotValidate()
            ).ForSourceMember(p => p.Rights, m => m.DoNotValidate()) 
            .ForMember(p => p.Operators, m => m.Ignore()
            ).ForMember(p => p.OperatorSpare1, m => m.Ignore()
            ).ForMember(p => p.OperatorSpare2, m => m.Ignore()
            ).ForMember(p => p.OperatorLevel, m => m.Ignore()
            ).ForMember(p => p.OperatorHomePage, m => m.Ignore()
            ).ForMember(p => p.OperatorHTMLView, m => m.Ignore()
            ).ForMember(p => p.LastChangedBy, m => m.Ignore()
            ).ForMember(p => p.Tenants, m => m.Ignore()
            ).ForMember(p => p.OperatorLevel, m => m.Ignore())
              .ForMember(p => p.OperatorRights, m => m.Ignore()
            ).ForMember(p => p.ADPath, m => m.MapFrom(p => p.ActiveDirectoryPath)
            ).ForMember(p => p.OperatorProfileName, m => m.MapFrom(p => p.Name)
            ).ForMember(p => p.OperatorAdminLevel, m => m.MapFrom(p => (int?)p.AdminLevel == 1 ? 3 : (int?)p.AdminLevel == 3 ? 1 : (int?)p.AdminLevel)
            ).IgnoreNullValues();
    }

    /// <summary>
    /// Ignores its input and returns an empty sequence; the read map uses it in place of Rights
    /// when rights are excluded.
    /// </summary>
    public static IEnumerable<OperatorRight> EmptyRights(byte[] rights)
    {
        return Array.Empty<OperatorRight>();
    }

    public static IEnumerable<OperatorRight> Rights(byte[] rights)
    {
        // A null rights column yields null rights rather than an empty list.
        if (rights == null) return null;

        // BitArray numbers bits from the least significant bit of the first byte, so byte 0x05
        // sets indexes 0 and 2 before the bits are handed to ToOperatorRights.
        System.Collections.BitArray conv = new(rights);
        return conv.ToOperatorRights();
    }

}
