/*
 * Reads the AutoMapper configuration to tell the audit which DTO type an entity maps to, and which
 * DTO member each entity property feeds.
 */
using System;
using System.Linq;
using System.Reflection;
using AutoMapper;
using AutoMapper.Internal;

namespace Flex.Audit;

public class AuditMapperHelper : IAuditMapperHelper
{
    private readonly IMapper _mapper;

    public AuditMapperHelper(IMapper mapper)
    {
        _mapper = mapper;
    }
    
    public Type? GetDtoTypeFromAutoMapper(Type given)
    {
        // Takes the first map whose source is exactly the given type. With several maps from one
        // source, their order decides; null means there is no map.
        var typeMap = _mapper.ConfigurationProvider.Internal()
            .GetAllTypeMaps()
            .FirstOrDefault(
                p => p.SourceType == given);

        return typeMap?.DestinationType;
    }

    public AuditDtoField? GetDtoField(Type source, Type destination, string sourcePropertyName)
    {
        var directMap = _mapper.ConfigurationProvider.Internal().FindTypeMapFor(source, destination);
        
        // Matching is by source member name, so a DTO member filled without a source member is
        // never found. The first matching property map wins.
        var mappedField = directMap.PropertyMaps.FirstOrDefault(p => 
            p.SourceMember != null && p.SourceMember.Name == sourcePropertyName);

        if (ReferenceEquals(mappedField, null))
        {
            return null;
        }

        var doNotAudit = Attribute.IsDefined(mappedField.DestinationMember, typeof(AuditIgnoreAttribute));

        if (mappedField.DestinationMember == null)
        {
            return null;
        }
        
        // The DTO member's name becomes the audited field name, and its type decides the audit
        // type code.
        return new AuditDtoField
        {
            FieldName = mappedField.DestinationName,
            FieldBaseType = mappedField.DestinationType,
            DoNotAudit = doNotAudit
        };

    }
}
