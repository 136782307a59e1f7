/*
 * Converts disabled reasons between the Flex.EntityFrameworkCore entity and the same-named type
 * that the bare name resolves to, renaming members on the way: CreateDate becomes Created,
 * LastChangeDate becomes Updated, and ID becomes UniqueKey.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class DisabledReasonMap : Profile
    {
        public DisabledReasonMap()
        {
            // The entity is fully qualified because the unqualified DisabledReason names the other
            // type here.
            CreateMap<Flex.EntityFrameworkCore.DisabledReason, DisabledReason>()
            .ForMember(p => p.Created, m => m.MapFrom(p => p.CreateDate))
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.SystemType, m => m.MapFrom(p => p.SystemType))
            .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.ID))
            .ForMember(p => p.Updated, m => m.MapFrom(p => p.LastChangeDate));


            // Both timestamps are ignored in this direction, so the map does not write CreateDate
            // or LastChangeDate and an existing destination keeps its own values.
            CreateMap<DisabledReason, Flex.EntityFrameworkCore.DisabledReason>()
            .ForMember(p => p.CreateDate, m => m.Ignore())
            .ForMember(p => p.LastChangeDate, m => m.Ignore())
            .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
            .ForMember(p => p.ID, m => m.MapFrom(p => p.UniqueKey))
            .ForMember(p => p.SystemType, m => m.MapFrom(p => p.SystemType))
                .IgnoreNullValues();
        }
    }
}
