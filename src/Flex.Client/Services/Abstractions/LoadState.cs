/*
 * Tracks whether a loading operation is running and reports each change both to a bound component
 * callback and to an internal listener tagged with a per-instance context string. StartTaskAsync
 * raises the flag, runs the caller's work through the indicator service under that context, and
 * clears the flag afterwards, even when the work fails.
 */
using Flex.Client.Components.ProgressIndicator;
using Microsoft.VisualBasic;

namespace Flex.Client.Services.Abstractions;

public class LoadState
{
    #region Private Data Members

    private readonly IIndicatorService _indicatorService;

    private bool _isLoading;

    /// <summary>
    /// A new GUID for each instance, passed with every change and indicator task so receivers can
    /// tell which instance it came from.
    /// </summary>
    public string IndicatorContext { get; set; } = Guid.NewGuid().ToString();
    
    #endregion
    
    #region Constructors

    public LoadState(IIndicatorService indicatorService) => _indicatorService = indicatorService;

    #endregion
    #region Properties, Indexers

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            // Ignoring repeated assignments means notifications fire only on real transitions; for
            // example, calling LoadingStarted twice raises them once.
            if (_isLoading == value) return;

            _isLoading = value;

            // The returned task is not awaited, so the setter returns before the component
            // callback has finished.
            IsLoadingChanged.InvokeAsync(value);
            LoadingChanged?.Invoke(value, IndicatorContext);
        }
    }

    public EventCallback<bool> IsLoadingChanged { get; set; }

    #endregion

    #region Methods

    public void LoadingStarted()
    {
        IsLoading = true;
    }

    public void LoadingFinished()
    {
        IsLoading = false;
    }

    
    #endregion

    #region Events

    internal Action<bool, string> LoadingChanged { get; set; }
    
    #endregion

    public async Task StartTaskAsync(Func<ITaskStatus, Task> action, string? mainText = null, string? subtext = null)
    {
        LoadingStarted();

        try
        {
            await _indicatorService.StartTaskAsync(async p =>
            {
                await action(p);
                
                // Adds a 250 ms pause only when the task reported both a maximum and a current
                // progress value.
                if (p?.ProgressMax != null && p?.ProgressValue != null)
                {
                    await Task.Delay(250);
                }
            }, IndicatorContext, mainText, subtext);
        }
        finally
        {
            // This is reached even if the action throws, so IsLoading is always reset.
            LoadingFinished();
        }
    }

}
