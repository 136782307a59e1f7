/*
 * Turns the entity changes an EF Core context is about to save into per-field audit records on the
 * injected IFlexAudit. SaveChanges walks the added, modified and deleted entries, skips ignored
 * entity types and, when configured, deletes, and finds the DTO type each entity maps to. For each
 * model property it then sends the new and old values as strings through SendPropertyAdd.
 * SendPropertyAdd looks up the mapped DTO member and records the change under the DTO type name
 * and DTO field name, so audit rows name DTO fields rather than entity columns.
 */
using System;
using System.Linq;
using System.Reflection;
using AutoMapper;
using Flex.Audit;
using Flex.EntityFrameworkCore.Abstraction;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Flex.Audit;

internal class AuditContextSaveChanges : IDbContextSaveChanges
{
    private readonly IFlexAudit _flexAudit;
    private readonly IAuditMapperHelper _autoMapperHelper;

    public AuditContextSaveChanges(IFlexAudit flexAudit, IAuditMapperHelper autoMapperHelper)
    {
        _flexAudit = flexAudit;
        _autoMapperHelper = autoMapperHelper;
    }

    /// <summary>
    /// Explicit pairs in TypeMaps take precedence over AutoMapper. The first pair whose Source is
    /// exactly the runtime type is used, so a pair for a base class does not match a derived
    /// entity. Without a pair, the first AutoMapper map from that type decides, and the result can
    /// be null.
    /// </summary>
    private Type ResolveDtoTypeForAudit(Type given)
    {
        var configured = _flexAudit.TypeMaps
            .FirstOrDefault(p => p.Source == given);
            
        if (configured == null)
        {
            return _autoMapperHelper.GetDtoTypeFromAutoMapper(given);
        }
        
        return configured.Destination;

    }
    
    public void SaveChanges(DbContext context)
    {

        // ToList takes a fixed snapshot of the entries before any audit call runs. Unchanged and
        // detached entries are never audited.
        var items = context.ChangeTracker.Entries()
            .Where(p => p.State is EntityState.Added or EntityState.Modified or EntityState.Deleted)
            .ToList();
       
        foreach (var item in items)
        {
            
            //Check Intended to be ignored types
            if (_flexAudit.IgnoredEntities.Contains(item.Entity.GetType()))
            {
                continue;
            }
            
            //Check if we are saving deletes
            if (item.State == EntityState.Deleted && _flexAudit.SaveAuditFieldOnDeletes == false)
            {
                continue;
            }
            
            //Resolve Type For Now
            var sourceType = item.Entity.GetType();
            var destinationType = ResolveDtoTypeForAudit(sourceType);

            // With no explicit pair and no AutoMapper map there is nothing to name the fields by,
            // so the whole entity is skipped.
            if (destinationType == null)
            {
                continue;
            }
            
            
            //Attempt To Discover Primary Key:
            Guid? primaryKey = null;
            // The record key is read by reflection from a public property named UniqueKey. It
            // stays null when that property is missing or holds anything but a Guid, such as a
            // null Guid?.
            var primaryKeyInfo = sourceType.GetProperty("UniqueKey");
            if (primaryKeyInfo != null)
            {
                var primaryGuidValue = primaryKeyInfo.GetValue(item.Entity);
                if (primaryGuidValue is Guid key)
                {
                    primaryKey = key;
                }
            }
            
            // Properties come from the EF model rather than from reflection, so shadow properties
            // are included and navigations are not.
            var properties = item.Metadata.GetProperties();
            
            foreach (var propertyInfo in properties)
            {
               
                switch (item.State)
                {
                    case EntityState.Added:
                    {
                        var propertyValue = item.Property(propertyInfo.Name).CurrentValue;
                        var propertyString = propertyValue?.ToString();

                        // A null value on an insert skips only this property; continue here moves
                        // on to the next property, not the next entity.
                        if (propertyString is null)
                        {
                            continue;
                        }

                        SendPropertyAdd(sourceType, destinationType, propertyInfo, primaryKey
                            , AuditFieldOperation.Add, propertyString);

                        break;
                    }
                    // The when guard limits a modified entity to the properties EF flagged as
                    // changed. Both values are sent even when one of them is null.
                    case EntityState.Modified when item.Property(propertyInfo.Name).IsModified:
                    {
                        var propertyValue = item.Property(propertyInfo.Name).CurrentValue;
                        var originalValue = item.Property(propertyInfo.Name).OriginalValue;
                        var propertyString = propertyValue?.ToString();
                        var originalString = originalValue?.ToString();

                        SendPropertyAdd(sourceType, destinationType, propertyInfo, primaryKey
                            , AuditFieldOperation.Modify, propertyString, originalString);

                        break;
                    }
                    case EntityState.Deleted:
                    {
                        var propertyValue = item.Property(propertyInfo.Name).OriginalValue;
                        var propertyString = propertyValue?.ToString();

                        // On a delete the old value becomes the original value and the new value
                        // is an empty string, not null.
                        if (propertyString is not null)
                        {
                            SendPropertyAdd(sourceType, destinationType, propertyInfo, primaryKey
                                , AuditFieldOperation.Delete, string.Empty, propertyString);
                        }

                        break;
                    }
                }
            }
        }
    }

    private void SendPropertyAdd(Type entityType
        , Type dtoType
        , IPropertyBase prop
        , Guid? uniqueKey
        , AuditFieldOperation operation
        , string? toValue = null
        , string? fromValue = null)
    {

        // A property with no AutoMapper property map to the DTO, or whose DTO member carries
        // AuditIgnoreAttribute, is not recorded.
        var dtoField = _autoMapperHelper.GetDtoField(entityType, dtoType, prop.Name);
        if (dtoField == null)
        {
            return;
        }
        
        if(dtoField.DoNotAudit)
        {
            return;
        }
        
        // AddAuditField takes the old value before the new one. The type code comes from the DTO
        // member's type, so an int? field yields Integer.
        _flexAudit.AddAuditField(dtoType.Name, dtoField.FieldName
            , fromValue
            , toValue
            , uniqueKey
            , operation
            , dtoField.FieldBaseType.ToFlexAuditPropertyTypeCode());
    }
   
    
}
