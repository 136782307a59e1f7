/*
 * Sets up AutoMapper mappings both ways between the Entity Framework MPGDetail entity and the
 * Mercury MPGDetail data object.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.TreeBuilder;

namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    public class MPGDetailMap : Profile
    {
        public MPGDetailMap()
        {
          // Maps entity to data object, naming MPGID, PointNumber, PointType and MPG explicitly;
          // other same-named members map by AutoMapper convention.
          CreateMap<Flex.EntityFrameworkCore.MPGDetail, Flex.Hardware.Mercury.DataObjects.MPGDetail>()
                .ForMember(p => p.MPGID, m => m.MapFrom(p => p.MPGID))
                .ForMember(p => p.PointNumber, m => m.MapFrom(p => p.PointNumber))
                .ForMember(p => p.PointType, m => m.MapFrom(p => p.PointType))
                .ForMember(p => p.MPG, m => m.MapFrom(p => p.MPG));

          // Maps data object back to entity, configured only through IgnoreNullValues.
          CreateMap<Flex.Hardware.Mercury.DataObjects.MPGDetail, Flex.EntityFrameworkCore.MPGDetail>()
                .IgnoreNullValues();
        }
    }
}
