/*
 * Collects one audit record: who acted, which area and action, free-form details and per-field
 * changes. It writes the record through its own database context and can publish it through
 * MediatR. The constructor starts a stopwatch and fills in operator data from the rights store;
 * callers then add details and fields. SaveChangesAsync inserts the record on its first call and
 * updates the same row on later calls. Finished, which adds the elapsed time, must therefore run
 * before the last save for that time to be stored. CreateChild builds a separate record linked to
 * this one as its parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using CorrelationId.Abstractions;

namespace Flex.Audit;
public class FlexAudit: IFlexAudit
{
    readonly IDbContextFactory<AuditDraravanFusionModel> _factory;
    readonly JsonSerializerSettings _serializerSettings;
    private readonly FlexV2Audit _audit;
    private readonly IMediator _mediator;
    private readonly IServiceProvider _serviceProvider;
    readonly Stopwatch _stopwatch = new();
    /// <summary>
    /// Table and field pairs flagged as system-made changes. AddAuditField consults this list when
    /// no explicit flag is passed, and AddDatabaseSystemOperation keeps it free of duplicates.
    /// </summary>
    readonly List<(string TableName, string FieldName)> _systemChanges = new();
    
    /// <summary>
    /// Entity types that AuditContextSaveChanges skips entirely. One type is listed from the start,
    /// and callers may add more.
    /// </summary>
    public ICollection<Type> IgnoredEntities
    {
        get;
    } = new List<Type> { typeof(DRARAVANSetting) };

    /// <summary>
    /// Explicit entity-to-DTO pairs that take precedence over AutoMapper when
    /// AuditContextSaveChanges resolves a DTO type.
    /// </summary>
    public ICollection<IAuditTypePair> TypeMaps { get; } = new List<IAuditTypePair>();
    /// <summary>
    /// When false, deleted entities produce no field records.
    /// </summary>
    public bool SaveAuditFieldOnDeletes { get; set; } = true;

    public FlexAudit(IDbContextFactory<AuditDraravanFusionModel> factory
        , IOperatorRightsStore operatorRights
        , IMediator mediator
        , IServiceProvider serviceProvider
        , ICorrelationContextAccessor? correlationContext = null)
    {
        _stopwatch.Start();
        _factory = factory;
        _serviceProvider = serviceProvider;
        // UniqueKey starts as Guid.Empty, which SaveChangesAsync reads as not yet stored. Both
        // timestamps use local time.
        _audit = new FlexV2Audit
        {
            UniqueKey = Guid.Empty,
            DateCreated = DateTime.Now,
            AuditDateTime = DateTime.Now,
            Source = string.Empty,
            CorrelationId = correlationContext?.CorrelationContext?.CorrelationId
        };

        // Operator data is filled in only for an authenticated operator taken from the request
        // context. Otherwise those values stay null and Source stays empty.
        if (operatorRights.IsAuthenticated  && operatorRights.FromContext)
        {
            _audit.AdminLevel = operatorRights.AdminLevel;
            _audit.OperatorId = operatorRights.UserId;
            _audit.OperatorName = operatorRights.Username;
            _audit.Source = operatorRights.ClientId ?? string.Empty;
        }

        // Settings for Json details: camelCase names, null members left out, type names written
        // where the runtime type differs from the declared type, and enums written as camelCase
        // strings with integer values allowed.
        _serializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
        };
        _serializerSettings.Converters.Add(new StringEnumConverter(new CamelCaseNamingStrategy(true, false, true),
            allowIntegerValues: true));
        _mediator = mediator;
    }

    /// <summary>
    /// Guid.Empty until the first SaveChangesAsync assigns a key.
    /// </summary>
    public Guid AuditId => _audit.UniqueKey;
    public bool Aborted { get; private set; }

    public AuditArea Area
    {
        // Reads None (the column's 0) until Area has been set.
        get => (AuditArea)_audit.AuditArea;
        set => _audit.AuditArea = (int)value;
    }

    public AuditAction Action
    {
        get => (AuditAction)_audit.AuditAction;
        set => _audit.AuditAction = (int)value;
    }

    public int? AdminLevel
    {
        get => _audit.AdminLevel;
        set => _audit.AdminLevel = value;
    }

    public string? CorrelationId
    {
        get => _audit.CorrelationId;
        set => _audit.CorrelationId = value;
    }

    public Guid? OperatorId
    {
        get => _audit.OperatorId;
        set => _audit.OperatorId = value;
    }

    public string? OperatorName
    {
        get => _audit.OperatorName;
        set => _audit.OperatorName = value;
    }

    public bool ForceHttpGetMinimalAudit { get; set; } 

    public Guid? ParentAuditId
    {
        get => _audit.ParentAction;
        set => _audit.ParentAction = value;
    }

    public (string TableName,string FieldName)[] DatabaseSystemOperation => _systemChanges.ToArray();

    /// <summary>
    /// After Abort, every later SaveChangesAsync returns at once. Anything already saved stays
    /// saved.
    /// </summary>
    public void Abort()
    {
        Aborted = true;
    }

    public IFlexAudit CreateChild()
    {
        // The child is a new FlexAudit built from the service provider, with its own stopwatch and
        // operator lookup. Its parent link is this record's AuditId, which is still Guid.Empty if
        // this record has not been saved yet.
        var newAudit = ActivatorUtilities.CreateInstance<FlexAudit>(_serviceProvider);
        newAudit.ParentAuditId = AuditId;
        return newAudit;
    }

    public Task NotifyAsync()
    {
        // Handlers receive this record object itself, including any key assigned by an earlier
        // save.
        return _mediator.Publish(new AuditNotification(_audit));
    }

    public async Task SaveChangesAsync()
    {
        if (Aborted)
        {
            return;
        }
            
        // Only disposal, update and invalid-operation errors are caught and written to the
        // console. Any other exception reaches the caller.
        try
        {
            // A new context is created for each save, so the caller's context never tracks this
            // record.
            await using var context = await _factory.CreateDbContextAsync();
            // The first save inserts the record with a fresh key. Later saves attach it and mark
            // it modified, so its row is updated instead of inserted again.
            if (_audit.UniqueKey == Guid.Empty)
            {
                _audit.UniqueKey = Guid.NewGuid();
                await context.AddAsync(_audit);
            }
            else
            {
                context.Attach(_audit);
                context.Entry(_audit).State = EntityState.Modified;
            }

            await context.SaveChangesAsync();
        }
        catch (ObjectDisposedException exp)
        {
                
            //This is of a no consequence.
            Console.WriteLine(exp);
        }
        catch (DbUpdateException exp)
        {
                
            //This is of a no consequence.
            Console.WriteLine(exp);
        }
        catch (InvalidOperationException exp)
        {
                
            //This is of a no consequence.
            Console.WriteLine(exp);
        }
    }

    public void Finished()
    {
        var elapsed = _stopwatch.Elapsed;
        // Formats the time as hours:minutes:seconds.hundredths. For example, 1 minute 5.678 s
        // gives 00:01:05.67, because 678 / 10 is 67 in integer division. A span of a day or more
        // loses the days, since Hours is only the hour component.
        this.AddAuditDetail("Time"
            ,$"{elapsed.Hours:00}:{elapsed.Minutes:00}:{elapsed.Seconds:00}.{elapsed.Milliseconds / 10:00}"
            , AuditPropertyTypeCode.String);
    }

    public T AddAuditDetail<T>(string name, T value, AuditPropertyTypeCode typeCode)
    {
        var detail = new FlexV2AuditDetail
        {
            Name = name
        };

        // Json values go through the serializer settings above. Any other type code stores
        // Convert.ToString of the value under that code.
        if (typeCode == AuditPropertyTypeCode.Json)
        {
            detail.Value = JsonConvert.SerializeObject(value, Formatting.None, _serializerSettings);
            detail.PropertyType = (int)AuditPropertyTypeCode.Json;
        }
        else
        {
            detail.Value = Convert.ToString(value);
            detail.PropertyType = (int)typeCode;
        }

        // An exact repeat of name, value and type is dropped. The same name with a different value
        // adds a second detail, so Tenant details of 5 and 7 both stay.
        if (
            _audit.Details.Any(
                p => p.Name == name
                     && p.Value == detail.Value
                     && p.PropertyType == detail.PropertyType))
        {
            return value;
        }

        _audit.Details.Add(detail);
        // The value is returned so that a call can wrap an expression inline.
        return value;
    }

    public void AddAuditField<T>(string tableName, string fieldName, T oldValue, T newValue
        , Guid? uniqueKey
        , AuditFieldOperation operation
        , AuditPropertyTypeCode typeCode = AuditPropertyTypeCode.String
        , bool? isSystemInitiated = default)
    {

        var field = new FlexV2AuditField
        {
            FieldName = fieldName
            , PropertyType = (int)typeCode
            , TableName = tableName
            , Operation = (int)operation
            , Key = uniqueKey
        };

        // An explicit flag wins. Otherwise the field counts as system-made only if
        // AddDatabaseSystemOperation registered this exact table and field earlier, so that call
        // has to come first.
        if (isSystemInitiated.HasValue)
        {
            field.SystemOperation = isSystemInitiated.Value;
        }
        else
        {
            field.SystemOperation = _systemChanges.Contains((tableName, fieldName));
        }
            
            
        // A null value leaves Value or OriginalValue unset rather than storing an empty string.
        if (newValue is not null)
        {
            field.Value = Convert.ToString(newValue);
        }

        if (oldValue is not null)
        {
            field.OriginalValue = Convert.ToString(oldValue);
        }

        _audit.Fields.Add(field);
    }

    public void AddDatabaseSystemOperation(string tableName, string fieldName, string explanation = null)
    {
        if (!_systemChanges.Any(p => p.TableName == tableName && p.FieldName == fieldName))
        {
            _systemChanges.Add((tableName, fieldName));
        }

        // A non-empty explanation is kept as a detail named table.field, for example Cards.Status.
        if (!string.IsNullOrEmpty(explanation))
        {
            this.AddAuditDetail($"{tableName}.{fieldName}", explanation, AuditPropertyTypeCode.String);
        }
    }

    public void AddActionDescription(string action)
    {
        this.AddAuditDetail("Action", action, AuditPropertyTypeCode.String);
    }
        
    public void AddInvalidAction(string action)
    {
        this.AddAuditDetail("Invalid Action", action, AuditPropertyTypeCode.String);
    }

    public void AddHardwareItem(string type, Guid uniqueKey)
    {
        this.AddAuditDetail("HardwareType", type, AuditPropertyTypeCode.String);
        AddKeyItem(AuditKey.HardwareKey, uniqueKey);
    }

    public void AddKeyItem(AuditKey key, Guid uniqueKey)
    {
        // The detail name is the enum member's name, so AuditKey.HardwareKey gives HardwareKey.
        this.AddAuditDetail(key.ToString(), uniqueKey, AuditPropertyTypeCode.Guid);
    }

    /// <summary>
    /// Records the key with a description of the record it names (such as a card number).
    /// </summary>
    public void AddKeyItem(AuditKey key, Guid? uniqueKey, string description)
    {
        // A missing key is stored as Guid.Empty, so a key detail still sits beside the
        // description.
        AddKeyItem(key, uniqueKey ?? Guid.Empty);
        // The description detail's name is the key name with Description appended, for example
        // HardwareKeyDescription.
        this.AddAuditDetail($"{key}Description", description, AuditPropertyTypeCode.String);
    }

    /// <summary>
    /// Records a store's change of a cardholder's data: the cardholder, and the store method with
    /// its outcome.
    /// </summary>
    public Task AuditAsync(object source, Flex.Common.Stores.IStoreResult result, int userId, Guid uniqueKey, System.Reflection.MethodBase method)
    {
        AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        // Produces type.method (userId): result. A store of type X calling Update for user 5 gives
        // "X.Update (5): " followed by the result text.
        AddActionDescription($"{source.GetType().Name}.{method.Name} ({userId}): {result.Result}");
        // Nothing is awaited; the record is only changed in memory.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Records the tenant of the changed record; an unknown tenant adds nothing.
    /// </summary>
    public void AddTenant(int? tenantId)
    {
        if (tenantId != null)
        {
            this.AddAuditDetail("Tenant", tenantId.Value, AuditPropertyTypeCode.Integer);
        }
    }
}
