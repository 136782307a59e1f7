/*
 * Registers AutoMapper maps both ways between keycards and deleted keycard records.
 */
using AutoMapper;
using Flex.EntityFrameworkCore;
using System;


namespace Flex.API.DataObjects.MapperProfiles
{
    public class DeletedKeycardMap : Profile
    {
        public DeletedKeycardMap()
        {
            CreateMap<DeletedKeycard, Keycard>().IgnoreNullValues();

            // DateDeleted is not copied from the keycard; it takes the local clock reading at the
            // moment the map runs.
            CreateMap<Keycard, DeletedKeycard>()
                .ForMember(p => p.DateDeleted, m => m.MapFrom(p => DateTime.Now))
                .IgnoreNullValues();
        }
    }
}
