using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Shared;

/// <summary>
/// One radio button of a group bound to the same value: checked while the value is its
/// SelectedValue, and sets the value to it when chosen.
/// </summary>
public class InputRadio<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }

    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }

    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }

    [Parameter] public TValue SelectedValue { get; set; }

    [Parameter] public string Id { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddAttribute(2, "type", "radio");
        builder.AddAttribute(3, "id", Id);
        builder.AddAttribute(4, "checked", EqualityComparer<TValue>.Default.Equals(Value, SelectedValue));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create(this, () => ValueChanged.InvokeAsync(SelectedValue)));
        builder.CloseElement();
    }
}
