/*
 * Tracks the load states of registered components and forwards each one's loading change, with its
 * indicator context, to a single IsLoadingChanged callback.
 */
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Services;

public class LoadStateProvider
{
    private readonly ICollection<LoadState> _loadStates = new List<LoadState>();

    /// <summary>
    /// True while any registered state reports loading, and false when none are registered.
    /// </summary>
    public bool IsLoading => _loadStates.Any(p => p.IsLoading);

    public Action<bool, string>? IsLoadingChanged { get; set; }

    public void Register(ILoadableComponent component)
    {
        if (_loadStates.Contains(component.LoadState))
        {
            return;
        }

        _loadStates.Add(component.LoadState);
        // Registering a state replaces any callback it already had.
        component.LoadState.LoadingChanged = LoadingChanged;
    }

    public void UnRegister(ILoadableComponent component)
    {
        if (!_loadStates.Contains(component.LoadState))
        {
            return;
        }

        _loadStates.Remove(component.LoadState);
        // Clears the callback so the removed state stops reporting here.
        component.LoadState.LoadingChanged = null;
    }

    private void LoadingChanged(bool value, string indicatorContext)
    {
        IsLoadingChanged?.Invoke(value, indicatorContext);
    }
}
