/*
 * Base class for progress indicator template components. Each template receives the current task
 * and a loading-bar flag as parameters. CallStateHasChanged lets outside code request a re-render,
 * going through InvokeAsync so that it runs on the renderer's context.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Client.Components.ProgressIndicator;

public abstract class IndicatorTemplateBase : ComponentBase
{
	[Parameter]
	public ITaskStatus CurrentTask { protected get; set; } = null !;

	[Parameter]
	public bool LoadingBar { protected get; set; }

	public Task CallStateHasChanged() => InvokeAsync(StateHasChanged);
}
