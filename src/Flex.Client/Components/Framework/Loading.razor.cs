using BlazorWorker.WorkerBackgroundService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Client.Components.ProgressIndicator;

namespace Flex.Client.Components.Framework;

/// <summary>
/// A basic loading indicator that shows a loading overlay when the <see cref="LoadStateProvider"/> or <see cref="LoadState"/>
/// is loading.
/// </summary>
/// <remarks>
/// A dependency of the application is that the <see cref="LoadStateProvider"/> value is set using CascadingValue method outside
/// this component. You can create an inherited instance of <see cref="Loading"/> and use that in the application to make that cascading
/// element readily available.
/// <para>
/// The <see cref="LoadState"/> property is independant and doesn't affect the <see cref="LoadStateProvider"/> value. 
/// </para>
/// </remarks>
[Authorize]
public partial class Loading : IDisposable
{
    /// <summary>
    /// Gets or sets content of the current <see cref="Loading"/>
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    /// <summary>
    /// An object that provides loading state information. Loading should be true when the component needs data or information.
    /// </summary>
    [Parameter]
    public LoadStateProvider LoadStateProvider { get; set; } = null!;

    /// <summary>
    /// An object that provides the loading status for the <see cref="Loading"/> component.
    /// </summary>
    [Parameter]
    public LoadState LoadState { get; set; } = null!;

    /// <summary>
    /// The current task being  processed
    /// </summary>
    private ITaskStatus? _currentTask;

    /// <summary>
    /// The indicator context the handler is currently subscribed to.
    /// </summary>
    private object? _subscribedContext;

    /// <summary>
    /// Removes the current task progress subscription, when one exists.
    /// </summary>
    private Action? _unsubscribe;

    /// <inheritdoc/>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        if (LoadStateProvider != null)
        {
            // Assignment, not +=, so this handler replaces any other listener on the provider, and
            // Dispose clears it to null.
            LoadStateProvider.IsLoadingChanged = (value, context) =>
            {
                // The change can arrive off the render context, so the render is marshalled
                // through InvokeAsync.
                InvokeAsync(StateHasChanged);
            };
        }

        if (LoadState != null)
        {
            // This runs on every parameter set, so the handler is subscribed only when the context
            // changes, after removing the previous subscription.
            var context = LoadState.IndicatorContext;
            if (_unsubscribe == null || !Equals(_subscribedContext, context))
            {
                _unsubscribe?.Invoke();
                IndicatorService.SubscribeToTaskProgressChanged(context, HandleTaskProgressChangedEvent);
                _subscribedContext = context;
                _unsubscribe = () => IndicatorService.UnsubscribeFromTaskProgressChanged(context, HandleTaskProgressChangedEvent);
            }
        }
        else
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
            _subscribedContext = null;
        }
    }

    /// <summary>
    /// Handles task progress changed event.
    /// </summary>
    private async Task HandleTaskProgressChangedEvent(string context, ITaskStatus task)
    {
        // The latest task replaces the previous one; the overlay shows only the most recent
        // progress.
        _currentTask = task;
        await InvokeAsync(StateHasChanged);
        if (_currentTask?.ProgressMax is not null && _currentTask.ProgressValue is not null)
        {
            var max = _currentTask.ProgressMax.Value;
            var value = _currentTask.ProgressValue.Value;
            // ProgressValue is treated as zero-based, so the last step reads as 100%. Example:
            // value 3 of max 4 gives (3 + 1) * 100 / 4 = 100. A max of 0 gives infinity and skips
            // the delay.
            double percent = (value + 1) * 100d / max;
            if (percent < 100d)
            {
                // Intermediate steps hold the handler for 250 ms so each progress frame stays
                // visible; the final step returns at once.
                await Task.Delay(250);
            }
        }
    }

    /// <summary>
    /// Gets or sets the indicator service instance.
    /// </summary>
    [Inject]
    private IIndicatorService IndicatorService { get; set; } = null!;

    /// <inheritdoc/>
    public void Dispose()
    {
        _unsubscribe?.Invoke();
        _unsubscribe = null;
        _subscribedContext = null;
        if (LoadStateProvider != null)
        {
            // Clearing the callback stops the provider from re-rendering a disposed component.
            LoadStateProvider.IsLoadingChanged = null;
        }
    }
}
