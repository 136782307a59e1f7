using System.Threading.Tasks;
using Flex.API.DataObjects.Settings;
using Flex.Common.Stores;

namespace Flex.API.Services;

/// <summary>
/// The settings of the signed-in operator, read once per request scope.
/// </summary>
public interface ISettingsService
{
    Task<OperatorSettings> OperatorSettingsAsync();

    Task<StoreOperationResult> UpdateAsync(OperatorSettings settings);

    Task<Settings> SettingsAsync();
}
