/*
 * Reads settings from the setting store for the current operator and caches them for the lifetime
 * of this service instance. Full settings and operator settings are cached separately, and full
 * settings loaded earlier also answer operator-settings requests. Failed loads are not cached, so
 * the next call asks the store again, and callers always receive a non-null object.
 */
using System.Threading.Tasks;
using Flex.API.DataObjects.Settings;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;

namespace Flex.API.Services;

public class SettingsService : ISettingsService
{
    private readonly ISettingStore _settingStore;
    private readonly IOperatorRightsStore _operatorRights;
    private OperatorSettings? _operatorSettings;
    private Settings? _settings;

    public SettingsService(ISettingStore settingStore, IOperatorRightsStore operatorRights)
    {
        _settingStore = settingStore;
        _operatorRights = operatorRights;
    }

    public async Task<OperatorSettings> OperatorSettingsAsync()
    {
        if (_operatorSettings != null)
        {
            return _operatorSettings;
        }

        // Reuses the operator section of full settings already loaded by SettingsAsync instead of
        // making a second store call.
        if (_settings != null)
        {
            return _settings.Operator;
        }
        var result = await _settingStore.OperatorSettingsAsync();
        if (result == StoreOperationResult.Success)
        {
            _operatorSettings = result.ReturnValue;
        }
        return _operatorSettings ?? new OperatorSettings() ;
    }

    public async Task<StoreOperationResult> UpdateAsync(OperatorSettings settings)
    {
        // Only the operator section is sent, wrapped in a new Settings and tagged with the current
        // user's id.
        var result =
            await _settingStore.UpdateSettingsAsync(new Settings() {Operator = settings}, operatorKey: _operatorRights.UserId);
        return result.Result;
    }

    public async Task<Settings> SettingsAsync()
    {
        if (_settings != null)
        {
            return _settings;
        }

        var result = await _settingStore.SettingsAsync(operatorKey: _operatorRights.UserId);
        if (result == StoreOperationResult.Success)
        {
            _settings = result.ReturnValue;
        }

        return _settings ?? new Settings();
    }
}
