using AutoMapper;
using Flex.EntityFrameworkCore;


namespace Flex.API.DataObjects.MapperProfiles
{
    /// <summary>
    /// The service names Category, Key and Value correspond to DRARAVANFieldName, EntryNumber and
    /// DraravanFieldData. Both directions must keep this pairing symmetric.
    /// </summary>
    public class DraravanEntryMap : Profile
    {
        public DraravanEntryMap()
        {
            CreateMap<DRARAVANEntry, DraravanEntry>()
                    .ForMember(p => p.Category, m => m.MapFrom(p => p.DRARAVANFieldName))
                    .ForMember(p => p.Key, m => m.MapFrom(p => p.EntryNumber))
                    .ForMember(p => p.Value, m => m.MapFrom(p => p.DraravanFieldData));

            CreateMap<DraravanEntry, DRARAVANEntry>()
                .ForMember(p => p.DRARAVANFieldName, m => m.MapFrom(p => p.Category))
                .ForMember(p => p.EntryNumber, m => m.MapFrom(p => p.Key))
                .ForMember(p => p.DraravanFieldData, m => m.MapFrom(p => p.Value));

        }
    }
}
