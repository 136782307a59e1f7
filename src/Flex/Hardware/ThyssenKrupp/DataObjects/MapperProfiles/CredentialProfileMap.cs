using AutoMapper;
using Flex.Hardware.DataObjects.Enumerations;
using FlexDev = Flex.EntityFrameworkCore;

namespace Flex.Hardware.ThyssenKrupp.DataObjects.MapperProfiles
{
    //Automapper profile for entity object Credentials
    public class CredentialProfileMap : Profile
    {
        #region Constructor
        public CredentialProfileMap()
        {
            // Reads flags EFlag1-6 and values EVal2-5 into the profile, with null source values
            // ignored. DefaultFloorKey comes from the linked ThyssenKruppFloor, not from EVal1.
            // FloorSide is Rear only when EVal2 is 2; any other value, such as 0 or 1, reads as
            // Front.
            CreateMap<FlexDev.Keycard, CredentialProfile>()
                .IgnoreNullValues()
                    .ForMember(p => p.Service1, m => m.MapFrom(p => p.EFlag1))
                    .ForMember(p => p.Service2, m => m.MapFrom(p => p.EFlag2))
                    .ForMember(p => p.Service3, m => m.MapFrom(p => p.EFlag3))
                    .ForMember(p => p.Capture, m => m.MapFrom(p => p.EFlag4))
                    .ForMember(p => p.CodeBlue, m => m.MapFrom(p => p.EFlag5))
                    .ForMember(p => p.Express, m => m.MapFrom(p => p.EFlag6))
                    .ForMember(p => p.DefaultFloorKey, m => m.MapFrom(p => p.ThyssenKruppFloor.UniqueKey))
                    .ForMember(p => p.FloorSide, m => m.MapFrom(p => p.EVal2 == 2 ? FloorSide.Rear : FloorSide.Front))
                    .ForMember(p => p.WalkTime, m => m.MapFrom(p => p.EVal3))
                    .ForMember(p => p.CarPreference, m => m.MapFrom(p => p.EVal4))
                    .ForMember(p => p.SubGroup, m => m.MapFrom(p => p.EVal5));


            // Writes the profile back onto the keycard, with nulls ignored so existing values are
            // kept. DefaultFloorKey goes into EVal1. FloorSide is stored as 2 for Rear and 1 for
            // Front, so a keycard read as FRONT from 0 is written back as 1; no side keeps EVal2.
            CreateMap<CredentialProfile, FlexDev.Keycard>()
                .IgnoreNullValues()
                    .ForMember(p => p.EFlag1, m => m.MapFrom(p => p.Service1))
                    .ForMember(p => p.EFlag2, m => m.MapFrom(p => p.Service2))
                    .ForMember(p => p.EFlag3, m => m.MapFrom(p => p.Service3))
                    .ForMember(p => p.EFlag4, m => m.MapFrom(p => p.Capture))
                    .ForMember(p => p.EFlag5, m => m.MapFrom(p => p.CodeBlue))
                    .ForMember(p => p.EFlag6, m => m.MapFrom(p => p.Express))
                    .ForMember(p => p.EVal1, m => m.MapFrom(p => p.DefaultFloorKey))
                    .ForMember(p => p.EVal2, m => { m.PreCondition(p => p.FloorSide != null); m.MapFrom(p => p.FloorSide == FloorSide.Rear ? 2 : 1); })
                    .ForMember(p => p.EVal3, m => m.MapFrom(p => p.WalkTime))
                    .ForMember(p => p.EVal4, m => m.MapFrom(p => p.CarPreference))
                    .ForMember(p => p.EVal5, m => m.MapFrom(p => p.SubGroup));
        }
        #endregion
    }
}
