/*
 * Registers AutoMapper maps both ways between personnel access levels and their deleted records,
 * and stamps a deletion time only when archiving.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using System;

namespace Flex.API.DataObjects.MapperProfiles
{
    public class DeletedPersonnelAccessLevelsMap : Profile
    {
        public DeletedPersonnelAccessLevelsMap()
        {
            CreateMap<DeletedPersonnelAccessLevel, PersonnelAccessLevel>();

            // DateDeleted comes from local DateTime.Now at map time.
            CreateMap<PersonnelAccessLevel, DeletedPersonnelAccessLevel>()
                .ForMember(p => p.DateDeleted, m => m.MapFrom(p => DateTime.Now))
                .IgnoreNullValues();
        }
    }
}
