/*
 * Re-renders whenever the indicator service reports progress for this component's context. While
 * that context has a task, it draws the configured template and hides or removes the child content
 * according to the hide mode, and it unsubscribes on dispose.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.ProgressIndicator;

/// <summary>
/// Shows the indicator template over its content while a task of its context runs; how the
/// content is hidden meanwhile follows the options.
/// </summary>
public class Indicator : ComponentBase, IDisposable
{
    [Inject] private IIndicatorService IndicatorService { get; set; } = null!;

    [Parameter] public string IndicatorContext { get; set; } = string.Empty;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void OnInitialized() =>
        IndicatorService.SubscribeToTaskProgressChanged(IndicatorContext, OnTaskProgressChanged);

    /// <summary>
    /// InvokeAsync runs the re-render on the renderer's dispatcher, since progress can be reported
    /// from outside it.
    /// </summary>
    private Task OnTaskProgressChanged(string? context, ITaskStatus task) => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var task = IndicatorService[IndicatorContext];
        var options = IndicatorService.Options;
        if (task != null)
        {
            builder.OpenComponent(0, options.IndicatorTemplate);
            builder.AddAttribute(1, nameof(IndicatorTemplateBase.CurrentTask), task);
            builder.CloseComponent();
        }

        // With RemoveFromTree the child content is left out of the tree, so its components are
        // dropped and lose their state.
        if (task != null && options.ChildContentHideMode == IndicatorChildContentHideModes.RemoveFromTree) return;
        builder.OpenElement(2, "div");
        // Any other mode keeps the content rendered: visibility hidden keeps its space, while
        // display none collapses it.
        if (task != null)
            builder.AddAttribute(3, "style", options.ChildContentHideMode == IndicatorChildContentHideModes.CssVisibilityHidden
                ? "visibility: hidden" : "display: none");
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }

    public void Dispose() => IndicatorService.UnsubscribeFromTaskProgressChanged(IndicatorContext, OnTaskProgressChanged);
}
