/*
 * Converts between the Keycard entity row and the Otis CredentialProfile in both directions with
 * AutoMapper. Six service flags map one to one onto EFlag1..6. The default floor and its side are
 * packed into, and unpacked from, the single DefaultFloorType value.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.Otis.DataObjects.MapperProfiles
{
    public class CredentialProfileMap : Profile
    {
        public CredentialProfileMap()
        {
            // The service flags are the keycard's EFlag1..6 in the profile's order; the default
            // floor and its side share DefaultFloorType (floor * 256, plus 1 for the front), as the
            // Mitsubishi profile keeps them.
            this.CreateMap<Keycard, CredentialProfile>()
                .ForMember(p => p.Vip, m => m.MapFrom(p => p.EFlag1))
                .ForMember(p => p.Vertigo, m => m.MapFrom(p => p.EFlag2))
                .ForMember(p => p.SplitGroupOperation, m => m.MapFrom(p => p.EFlag3))
                .ForMember(p => p.Vertigo2, m => m.MapFrom(p => p.EFlag4))
                .ForMember(p => p.CartService, m => m.MapFrom(p => p.EFlag5))
                .ForMember(p => p.CimOverride, m => m.MapFrom(p => p.EFlag6))
                .ForMember(p => p.DefaultFloor, m => m.MapFrom(p => p.DefaultFloorType / 256))
                .ForMember(p => p.FloorSide, m => m.MapFrom(p => (p.DefaultFloorType & 0xff) == 1 ? FloorSide.Front : FloorSide.Rear));

            // Packing example: DefaultFloor 5 on the Front gives 5 * 256 + 1 = 1281, and reading
            // 1281 back gives 1281 / 256 = 5 and low byte 1, so Front. Rear gives 1280. A stored
            // low byte of 2 reads as Rear and is written back as 0. Members not named here are
            // mapped by AutoMapper's matching-name convention.
            this.CreateMap<CredentialProfile, Keycard>()
                .ForMember(p => p.EFlag1, m => m.MapFrom(p => p.Vip))
                .ForMember(p => p.EFlag2, m => m.MapFrom(p => p.Vertigo))
                .ForMember(p => p.EFlag3, m => m.MapFrom(p => p.SplitGroupOperation))
                .ForMember(p => p.EFlag4, m => m.MapFrom(p => p.Vertigo2))
                .ForMember(p => p.EFlag5, m => m.MapFrom(p => p.CartService))
                .ForMember(p => p.EFlag6, m => m.MapFrom(p => p.CimOverride))
                .ForMember(p => p.DefaultFloorType, m => m.MapFrom(p => p.DefaultFloor * 256 + (p.FloorSide == FloorSide.Front ? 1 : 0)));
        }
    }
}
