/*
 * AutoMapper profile that converts card type entities to credential type data objects and back,
 * with field names translated between the two shapes. On the way back, the entity's create and
 * change dates are left unmapped so that the data object cannot set them.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class CardTypeMap : Profile
    {
        public CardTypeMap()
        {
            // Entity to data object: ID becomes UniqueId, CreateDate becomes Created and
            // LastChangeDate becomes Updated.
            CreateMap<DRARAVANCardType, CredentialType>()
                .ForMember(p => p.Created, m => m.MapFrom(p => p.CreateDate))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.SystemType, m => m.MapFrom(p => p.SystemType))
                .ForMember(p => p.UniqueId, m => m.MapFrom(p => p.ID))
                .ForMember(p => p.Updated, m => m.MapFrom(p => p.LastChangeDate));

            // Data object to entity: UniqueId feeds ID, and neither timestamp is written.
            CreateMap<CredentialType, DRARAVANCardType>()
                .ForMember(p => p.CreateDate, m => m.Ignore())
                .ForMember(p => p.LastChangeDate, m => m.Ignore())
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.ID, m => m.MapFrom(p => p.UniqueId))
                .ForMember(p => p.SystemType, m => m.MapFrom(p => p.SystemType))
                .IgnoreNullValues();
        }
    }
}
