/*
 * Registers AutoMapper maps both ways between personnel and deleted personnel records, and stamps
 * a deletion time in the archiving direction.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using System;



namespace Flex.API.DataObjects.MapperProfiles
{
    public class DeletedPersonnelMap : Profile
    {
        public DeletedPersonnelMap()
        {
            CreateMap<DeletedPersonnel, Personnel>().IgnoreNullValues();

            // DateDeleted takes the local time when mapping runs, and USERID is filled explicitly
            // from UserID, a name that differs only in case.
            CreateMap<Personnel, DeletedPersonnel>()
                .ForMember(p => p.DateDeleted, m => m.MapFrom(p => DateTime.Now))
                .ForMember(p => p.USERID, m => m.MapFrom(p => p.UserID))
                .IgnoreNullValues();
        }
    }
}
