/*
 * Walks the source object's properties by reflection and stages row changes on the settings DbSet.
 * A property with a settings attribute and a single-value converter is matched to an existing row
 * and then removed, updated or added, depending on whether the value equals the attribute default.
 * A property with a complex converter yields a further object that is processed the same way. A
 * property without a settings attribute is walked as a nested settings object. Every staged change
 * gets an audit field, and nothing here calls SaveChanges, so saving is left to the caller.
 */
using FlashReflection;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.DataObjects.Settings.Helpers;

/// <summary>
/// Writes attributed properties back to the settings table and records an audit field for each
/// change. Null property values are skipped, so null means "leave unchanged".
/// </summary>
internal class SettingsUpdater : ISettingsUpdater
{
    /// <summary>
    /// Shared with the nested updater created for complex values, so one call records all of its
    /// audit fields in the same sink.
    /// </summary>
    private readonly IFlexAudit _flexAudit;

    public SettingsUpdater(IFlexAudit flexAudit)
    {
        _flexAudit = flexAudit;
    }

    public void Execute(
        DbSet<DRARAVANSetting> destination,
        object source,
        string station = null,
        int? tenantId = null,
        Guid? operatorKey = null)
    {
        // Also ends the recursion: a nested property whose value is null arrives here as a null
        // source and returns.
        if (destination == null || source == null)
        {
            return;
        }

        var type = ReflectionCache.Instance.GetReflectionType(source.GetType());

        foreach (var prop in type.Properties)
        {
            // Only the first settings attribute on a property is used; any further ones are
            // ignored.
            var attr = prop.Attributes
                .OfType<SettingsAttribute>()
                .FirstOrDefault();

            if (attr == null)
            {
                // Может это класс с какими либо настройками?
                if (prop.PropertyInfo.GetIndexParameters().Length == 0)
                {
                    // Indexers are skipped because reading them needs index arguments. Any other
                    // unattributed property is walked, and the same station, tenant and operator
                    // key are passed down.
                    Execute(destination, prop.GetValue(source), station, tenantId, operatorKey);
                }

                continue;
            }

            // An attributed property without a converter is never written.
            if (attr.ValueConverter == null)
            {
                continue;
            }

            // A new converter is created for each property, so the converter type needs a
            // parameterless constructor. A type that implements neither converter interface
            // matches no case and is silently ignored.
            var instance = Activator.CreateInstance(attr.ValueConverter);

            switch (instance)
            {
                case ISettingsSingleValueConverter singleValueConverter:
                {
                    var value = prop.GetValue(source);
                    if (value == null)
                    {
                        break;
                    }

                    // The predicate is compiled into a delegate, so the filter runs in memory over
                    // the enumerated rows rather than in the database. When several rows match,
                    // the one with the greatest SettingName wins.
                    var setting = destination.OrderByDescending(p => p.SettingName)
                        .FirstOrDefault(attr.SearchPredicateForUpdate(station, tenantId, operatorKey).Compile());

                    if (setting != null)
                    {
                        // Saving the default value deletes the stored row rather than writing the
                        // default, so the row exists only while it differs from the default.
                        if (singleValueConverter.ValueIsDefault(value, attr.DefaultValue))
                        {
                            destination.Remove(setting);
                            _flexAudit.AddAuditField(
                                prop.PropertyInfo.DeclaringType?.Name,
                                prop.Name,
                                value,
                                string.Empty,
                                null,
                                AuditFieldOperation.Delete,
                                value.GetType().ToFlexAuditPropertyTypeCode());
                        }
                        else if (singleValueConverter.ConvertBack(setting, value, out var oldValue))
                        {
                            // Update is staged only when ConvertBack reports a change, so
                            // rewriting an unchanged value adds no audit entry.
                            destination.Update(setting);
                            _flexAudit.AddAuditField(
                                prop.PropertyInfo.DeclaringType?.Name,
                                prop.Name,
                                oldValue,
                                value,
                                null,
                                AuditFieldOperation.Edit,
                                value.GetType().ToFlexAuditPropertyTypeCode());
                        }
                    }
                    else
                    {
                        // No row exists and the value is the default, so nothing needs storing.
                        if (singleValueConverter.ValueIsDefault(value, attr.DefaultValue))
                        {
                            break;
                        }

                        var newSetting = CreateDefaultDraravanSetting(station, tenantId, operatorKey, attr);

                        // The boolean result is ignored here. The row is always added, and the
                        // converter's out value is recorded as the audit's old value.
                        singleValueConverter.ConvertBack(newSetting, value, out var newValue);
                        destination.Add(newSetting);
                        _flexAudit.AddAuditField(
                            prop.PropertyInfo.DeclaringType?.Name,
                            prop.Name,
                            newValue,
                            value,
                            null,
                            AuditFieldOperation.Add,
                            value.GetType().ToFlexAuditPropertyTypeCode());
                    }
                    break;
                }
                case ISettingsComplexTypeConverter complexTypeConverter:
                {
                    var value = prop.GetValue(source);
                    if (value == null)
                    {
                        break;
                    }

                    // The complex converter receives the station and tenant but not the operator
                    // key. That key is only applied when its output is processed below.
                    complexTypeConverter.ConvertBack(
                        destination,
                        value,
                        out var complexTypeValue,
                        station,
                        tenantId);

                    if (complexTypeValue == null)
                    {
                        break;
                    }

                    // Values returned by a complex converter are processed in turn as a further
                    // settings object.
                    var settingsUpdater = new SettingsUpdater(_flexAudit);
                    // The nested pass receives the operator key, so operator-level settings inside
                    // the complex value still bind to the operator.
                    settingsUpdater.Execute(destination, complexTypeValue, station, tenantId, operatorKey);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// New rows start out global with zeroed fields. Operator settings are bound to the operator
    /// key under the operator station name, and settings with IsGlobal false take the given
    /// station.
    /// </summary>
    private static DRARAVANSetting CreateDefaultDraravanSetting(
        string station,
        int? tenantId,
        Guid? operatorKey,
        SettingsAttribute attribute)
    {
        // DateSetting takes local time, not UTC.
        var setting = new DRARAVANSetting
        {
            DateSetting = DateTime.Now,
            OperatorName = string.Empty,
            KeyName = attribute.Key,
            SettingName = attribute.SaveSettingName(tenantId),
            SettingType = 0,
            SettingGroup = 0,
            SettingRestriction = 0,
            StationLevel = 0,
            StationName = SettingsConstants.Global,
            OperatorType = 0,
            ValueSetting2 = 0,
            ValueSetting3 = 0,
            ValueSetting4 = 0
        };

        switch (attribute)
        {
            // This case comes before the IsGlobal check, so operator settings ignore both the
            // station argument and IsGlobal.
            case OperatorAttribute:
                setting.OperatorKey = operatorKey;
                setting.StationName = SettingsConstants.Operator;
                break;
            default:
            {
                if (!attribute.IsGlobal) // Явно указан IsGlobal = false
                {
                    // When the caller passes no station, StationName becomes null rather than the
                    // global name.
                    setting.StationName = station;
                }

                break;
            }
        }

        return setting;
    }
}
