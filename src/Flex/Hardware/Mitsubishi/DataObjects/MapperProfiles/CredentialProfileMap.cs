/*
 * Converts a stored Keycard to and from the CredentialProfile elevator settings. It decodes four
 * boolean flags into one passenger type and one packed integer into a floor and a car side, then
 * encodes them back the same way.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Mitsubishi.DataObjects.Enumerations;

namespace Flex.Hardware.Mitsubishi.DataObjects.MapperProfiles
{
    public class CredentialProfileMap : Profile
    {
        public CredentialProfileMap()
        {
            // The first set flag, checked from EFlag1 to EFlag4, picks the passenger, and none set
            // reads as Normal. 1281 unpacks to floor 1281/256 = 5 with low byte 1, which is Front;
            // any other low byte reads as Rear.
            this.CreateMap<Keycard, CredentialProfile>()
                .ForMember(p => p.Passenger,
                           m => m.MapFrom(p => p.EFlag1 ? Passenger.Normal : p.EFlag2 ? Passenger.Handicapped : p.EFlag3 ? Passenger.Vip : p.EFlag4 ? Passenger.Management : Passenger.Normal))
                .ForMember(p => p.DefaultFloor,
                           m => m.MapFrom(p => p.DefaultFloorType / 256))
                .ForMember(p => p.FloorSide,
                           m => m.MapFrom(p => (p.DefaultFloorType & 0xff) == 1 ? FloorSide.Front : FloorSide.Rear))
                .IgnoreNullValues(true);

            // Only the flag matching Passenger is set true. Floor 5 packs to 5*256+1 = 1281 at the
            // front and to 1280 at the rear.
            this.CreateMap<CredentialProfile, Keycard>()
                .ForMember(p => p.EFlag1,
                           m => m.MapFrom(p => p.Passenger == Passenger.Normal))
                .ForMember(p => p.EFlag2,
                           m => m.MapFrom(p => p.Passenger == Passenger.Handicapped))
                .ForMember(p => p.EFlag3,
                           m => m.MapFrom(p => p.Passenger == Passenger.Vip))
                .ForMember(p => p.EFlag4,
                           m => m.MapFrom(p => p.Passenger == Passenger.Management))
                .ForMember(p => p.DefaultFloorType,
                           m => m.MapFrom(p => p.DefaultFloor * 256 + (p.FloorSide == FloorSide.Front ? 1 : 0)))
                .IgnoreNullValues(true);
        }
    }
}
