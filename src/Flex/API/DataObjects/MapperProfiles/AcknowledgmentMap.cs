/*
 * Maps acknowledgement records both ways between the EntityFrameworkCore entity and
 * Acknowledgments. The index is paired with UniqueKey and the text with AcknowledgmentText.
 */
using AutoMapper;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class AcknowledgmentMap : Profile
    {
        public AcknowledgmentMap()
        {
            CreateMap<EntityFrameworkCore.Acknowlegement, Acknowledgments>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.AcknowlegementIndex))
                .ForMember(p => p.AcknowledgmentText, m => m.MapFrom(p => p.AcknowlegementText));

            // Reverses the forward map, so a round trip keeps both fields.
            CreateMap<Acknowledgments, EntityFrameworkCore.Acknowlegement>()
                .ForMember(p => p.AcknowlegementIndex, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.AcknowlegementText, m => m.MapFrom(p => p.AcknowledgmentText));
        }
    }
}
