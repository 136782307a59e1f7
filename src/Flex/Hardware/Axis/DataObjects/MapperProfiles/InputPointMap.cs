/*
 * AutoMapper profile converting between AxisIoInfo entities and InputPoint objects. When reading,
 * most settings come from the entity's named Configurations entries, and the nested Tamper is
 * built by a second map from the same entity. When writing back, the tamper values are applied to
 * the same entity after the main member mapping.
 */
using System.Linq;
using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.Axis.DataObjects.MapperProfiles
{
    public class InputPointMap : Profile
    {
        public InputPointMap()
        {
            CreateMap<AxisIoInfo, InputPoint>()
                .ForMember(p => p.Tamper, m => m.MapFrom(p => p))
                .ForMember(p => p.Action, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Action").Value))
                .ForMember(p => p.Area, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Area").Value))
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .ForMember(p => p.Location, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Location").Value))
                .ForMember(p => p.Name, m => m.MapFrom(p => p.Name))
                .ForMember(p => p.Timeout, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "Timeout").Value))
                ;

            // Tamper settings use the same lookup with dotted names and supply the Tamper member
            // above.
            CreateMap<AxisIoInfo, InputTamper>()
                .ForMember(p => p.SupervisedCut, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Tampering.SupervisedCut").Value))
                .ForMember(p => p.SupervisedShort, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Tampering.SupervisedShort").Value))
                .ForMember(p => p.SupervisedHigh, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Tampering.SupervisedHigh").Value))
                .ForMember(p => p.SupervisedLow, m => m.MapFrom(p => p.Configurations.FirstOrDefault(c => c.Name == "IdPoint.Tampering.SupervisedLow").Value));

            // Writes an InputPoint onto an entity; UniqueKey and Name are ignored, so the entity
            // keeps its own values for both.
            CreateMap<InputPoint, AxisIoInfo>()
                .ForMember(p => p.UniqueKey, m => m.Ignore())
                .ForMember(p => p.Name, m => m.Ignore())
                .ForMember(p => p.Description, m => m.MapFrom(p => p.Description))
                .IgnoreNullValues()
                .AfterMap((src, dst, context) => {
                    // Maps src.Tamper onto the same dst through the context's mapper, so tamper
                    // values land on the entity being updated rather than on a new object.
                    context.Mapper.Map<InputTamper, AxisIoInfo>(src.Tamper, dst);
                });

        }
    }
}
