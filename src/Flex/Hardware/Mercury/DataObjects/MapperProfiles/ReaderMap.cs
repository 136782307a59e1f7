/*
 * AutoMapper profile that converts the database reader entity into three reader views (a flat
 * reader, a child of a subcontroller, and a tree node under its door) and maps the flat reader
 * back onto the entity. Each outbound map builds the same dotted address from the entity's site,
 * controller, subcontroller and reader number.
 */
namespace Flex.Hardware.Mercury.DataObjects.MapperProfiles
{
    using AutoMapper;

    public class ReaderMap: Profile
    {        
        public ReaderMap()
        {
            CreateMap<EntityFrameworkCore.Reader, Reader>()
             .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
             .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.Controller}.{p.Subcontroller}.R{p.ReaderNumber}"))
             .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
             .ForMember(p => p.ControllerKey, m => m.MapFrom(p => p.ControllerRecord.UniqueKey))
             .ForMember(p => p.SubControllerKey, m => m.MapFrom(p => p.SubcontrollerRecord.UniqueKey))
             .IgnoreNullValues();

            // This view carries no parent fields, unlike the door-based tree node below.
            CreateMap<EntityFrameworkCore.Reader, TreeBuilder.SubcontrollerReader>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.Controller}.{p.Subcontroller}.R{p.ReaderNumber}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .IgnoreNullValues();

            CreateMap<EntityFrameworkCore.Reader, TreeBuilder.Reader>()
                .ForMember(p => p.Address, m => m.MapFrom(p => $"{p.Site}.{p.Controller}.{p.Subcontroller}.R{p.ReaderNumber}"))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.ParentKey, m => m.MapFrom(p => p.Door.UniqueKey))
                .ForMember(p => p.ParentType, m => m.MapFrom(p => p.Door.Elevator ? "0:Elevator" : "0:Door"))
                .IgnoreNullValues();

            // The entity's UniqueKey is left untouched, so mapping a view back never replaces the
            // stored key.
            CreateMap<Reader, EntityFrameworkCore.Reader>()
             .ForMember(p => p.UniqueKey, m => m.Ignore())
             .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
             .IgnoreNullValues();
        }
    }
}
