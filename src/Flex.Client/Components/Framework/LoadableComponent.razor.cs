using BlazorWorker.WorkerBackgroundService;
using Flex.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Components.Framework;

/// <summary>
/// Allows a Blazor component to register itself with a <see cref="Services.LoadStateProvider"/>
/// while it is alive.
/// </summary>
public class LoadableComponent : ComponentBase, ILoadableComponent, IDisposable
{
    /// <summary>
    /// A object responsible for providing loading state information.
    /// </summary>
    [Parameter]
    public LoadStateProvider LoadStateProvider { get; set; } = new LoadStateProvider();

    /// <summary>
    /// The state of the loading capabilities.
    /// </summary>
    [Inject]
    public LoadState LoadState { get; set; } = null!;

    /// <inheritdoc/>
    protected override void OnInitialized()
    {
        // Registration happens only once, at initialization; replacing LoadStateProvider later
        // leaves this component registered with the first provider.
        LoadStateProvider?.Register(this);
    }

    /// <inheritdoc/>
    public virtual void Dispose()
    {
        // Dispose must reach UnRegister so the provider stops tracking a component that is gone;
        // overrides call this base.
        LoadStateProvider?.UnRegister(this);
    }
}
