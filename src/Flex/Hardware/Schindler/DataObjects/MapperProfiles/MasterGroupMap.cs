/*
 * AutoMapper profile that turns the database master-group entity into the MasterGroup data object
 * and renames its date and name fields.
 */
using AutoMapper;
using DB = Flex.EntityFrameworkCore;

namespace Flex.Hardware.Schindler.DataObjects.MapperProfiles
{
    public class MasterGroupMap : Profile
    {
        public MasterGroupMap()
        {
            CreateMap<DB.SchindlerMasterGroup, MasterGroup>()
                .ForMember(p => p.Created, m => m.MapFrom(p => p.CreateDate))
                .ForMember(p => p.LastUpdated, m => m.MapFrom(p => p.LastUpdateDate))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.GroupName))
                .IgnoreNullValues();
        }
    }
}
