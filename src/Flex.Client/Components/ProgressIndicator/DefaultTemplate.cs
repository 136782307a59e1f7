/*
 * Renders a spinner headed by the current task's main text and subtext, falling back to fixed
 * loading texts when there is no task, and adds a progress bar and an error message when the task
 * supplies them.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.ProgressIndicator;

/// <summary>
/// The indicator's look unless the options name another: a spinner with the task's texts and,
/// when the task reports it, its progress.
/// </summary>
public class DefaultTemplate : IndicatorTemplateBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "progress-indicator text-center p-4");
        builder.AddMarkupContent(2, "<div class=\"spinner-border text-primary\" role=\"status\"></div>");
        builder.OpenElement(3, "h5");
        builder.AddContent(4, CurrentTask?.MainText ?? "Loading ...");
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddContent(6, CurrentTask?.Subtext ?? "Please wait...");
        builder.CloseElement();
        // The pattern matches only when CurrentTask exists and both progress values are non-null
        // doubles; with max 10 and value 4 the bar shows four tenths full.
        if (CurrentTask is { ProgressMax: double max, ProgressValue: double value })
        {
            builder.OpenElement(7, "progress");
            builder.AddAttribute(8, "value", value);
            builder.AddAttribute(9, "max", max);
            builder.CloseElement();
        }

        // Only the exception's message is shown, not its stack trace.
        if (CurrentTask?.Exception != null)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "text-danger");
            builder.AddContent(12, CurrentTask.Exception.Message);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
