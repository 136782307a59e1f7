using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
    /// <summary>
    /// Maps the stored card format to the card format that the card format store lists (and its
    /// where text names).
    /// </summary>
    public class CardFormatMap : Profile
    {
        public CardFormatMap()
        {
            CreateMap<ExtendedCardFormats, CardFormat>()
                .ForMember(p => p.Id, m => m.MapFrom(p => p.ID))
                .ForMember(p => p.DefaultFacilityCode, m => m.MapFrom(p => p.DefFacCode))
                .ForMember(p => p.MaxFacilityCode, m => m.MapFrom(p => p.MaxFacValue));
        }
    }
}
