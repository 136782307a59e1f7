/*
 * AutoMapper profile that converts direct commands between the Flex.EntityFrameworkCore entity and
 * the hardware DirectCommand in both directions. It turns the entity's protected flag and password
 * code into a PasswordMode and back.
 */
using Flex.EntityFrameworkCore;
using AutoMapper;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.DataObjects.MapperProfiles
{
    public class DirectCommandMap : Profile
    {
        public DirectCommandMap()
        {
            CreateMap<DRARAVANDirectCommand, DirectCommand>()
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.DirectComandTitle))
                .ForMember(p => p.Category, m => m.MapFrom(p => p.Category))
                .ForMember(p => p.RequirePassword, m => m.MapFrom(p => p.PasswordProtected == true ? p.CmdPassword == "2" ? PasswordMode.User : PasswordMode.Operator : PasswordMode.None));

            CreateMap<DirectCommand, DRARAVANDirectCommand>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Category, m => m.MapFrom(p => p.Category))
                .ForMember(p => p.DirectComandTitle, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.PasswordProtected, m => m.MapFrom(p => p.RequirePassword != PasswordMode.None))
                .ForMember(p => p.CmdPassword, m => m.MapFrom(p => p.RequirePassword == PasswordMode.User ? "2" : p.RequirePassword == PasswordMode.Operator ? "1" : null));
        }
    }
}
