using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Shared;

/// <summary>
/// Shows a value in a read-only text box, where the user lacks the right to change it.
/// </summary>
public class ReadOnly<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }

    /// <summary>The value to show, under the name some callers give it.</summary>
    [Parameter] public TValue DisplayValue { get; set; }

    [Parameter] public string Class { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var value = Value is null ? DisplayValue : Value;
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "text");
        builder.AddAttribute(2, "class", string.IsNullOrEmpty(Class) ? "form-control" : "form-control " + Class);
        builder.AddAttribute(3, "readonly", true);
        builder.AddAttribute(4, "value", value is DateTime date ? date.ToString(date.TimeOfDay == TimeSpan.Zero ? "d" : "g") : Convert.ToString(value));
        builder.CloseElement();
    }
}
