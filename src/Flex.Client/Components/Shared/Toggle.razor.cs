/*
 * A clickable switch for a value of any type T, rendered by hand as a div holding an on label, an
 * off label and a handle. The switch shows as on when Checked equals ValueChecked. A click sets
 * Checked to the other value and reports it through both CheckedChanged and ValueChanged.
 * OnInitialized sets the value pair from a built-in table for common types, builds labels from
 * Formatter if one is given, and picks the equality rule that ActualChecked relies on. Many
 * parameters are aliases that read and write the same backing properties, so when several are
 * passed, the one applied last wins.
 */
using System.Diagnostics.CodeAnalysis;
using BlazorComponentUtilities;
using BlazorStrap;
using BlazorStrap.Util;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Shared;

[Authorize]
public class Toggle<T> : ComponentBase
{
    private FieldIdentifier _fieldIdentifier;
    /// <summary>
    /// This is set in OnInitialized and is called on every render through ActualChecked and
    /// Classname.
    /// </summary>
    private Func<T, T, bool> _equalsInternal;

    /// <summary>
    /// The sequence numbers are fixed literals, so the diff matches frames across renders. Only the
    /// outer div carries the state classes and the click handler.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Classname);
        // The whole switch is clickable. Disabled is enforced inside OnClicked rather than through
        // an HTML attribute.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "switch-group");

        builder.OpenElement(5, "label");
        builder.AddAttribute(6, "class", OnClassname);
        builder.AddContent(7, OnLabel);
        builder.CloseElement();

        builder.AddMarkupContent(8, "\r\n        ");

        builder.OpenElement(9, "label");
        builder.AddAttribute(10, "class", OffClassname);
        builder.AddContent(11, OffLabel);
        builder.CloseElement();

        builder.AddMarkupContent(12, "\r\n        ");

        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", HandleClassname);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// This may hold a value that is neither ValueChecked nor ValueUnchecked. Such a value renders
    /// as off, and a click sets it to ValueChecked.
    /// </summary>
    [Parameter]
    public T Checked { get; set; }

    /// <summary>
    /// As a plain Action, invoking this does not by itself re-render the parent the way an
    /// EventCallback would.
    /// </summary>
    [Parameter]
    public Action<T> CheckedChanged { get; set; }


    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public Size Size { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public string Width { get; set; }

    [Parameter]
    public string Height { get; set; }

    [Parameter]
    public string Class { get; set; }


    [Parameter]
    public string OnLabel { get; set; } = "On";

    [Parameter]
    public string OffLabel { get; set; } = "Off";

    [Parameter]
    public Color OnColor { get; set; } = Color.Secondary;

    [Parameter]
    public Color OffColor { get; set; } = Color.Dark;

    /// <summary>
    /// For types in the predefined table, OnInitialized replaces any value passed here with the
    /// table's pair.
    /// </summary>
    [Parameter]
    public T ValueChecked { get; set; }

    [Parameter]
    public T ValueUnchecked { get; set; }


    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    // The names other callers give the same settings: the value and its change, the labels and
    // the two values of the switch.

    [Parameter]
    public T Value { get => Checked; set => Checked = value; }

    /// <summary>
    /// This is invoked after CheckedChanged on every accepted click.
    /// </summary>
    [Parameter]
    public Action<T> ValueChanged { get; set; }

    /// <summary>
    /// This is an inverted view of Disabled, with no storage of its own.
    /// </summary>
    [Parameter]
    public bool Enabled { get => !Disabled; set => Disabled = !value; }

    [Parameter]
    public string OnText { get => OnLabel; set => OnLabel = value; }

    [Parameter]
    public string OffText { get => OffLabel; set => OffLabel = value; }

    [Parameter]
    public string On { get => OnLabel; set => OnLabel = value; }

    [Parameter]
    public string Off { get => OffLabel; set => OffLabel = value; }

    [Parameter]
    public string LabelOnText { get => OnLabel; set => OnLabel = value; }

    [Parameter]
    public string LabelOffText { get => OffLabel; set => OffLabel = value; }

    /// <summary>
    /// Right is treated as the on side and Left as the off side, for the label texts and for
    /// RightValue and LeftValue alike.
    /// </summary>
    [Parameter]
    public string RightText { get => OnLabel; set => OnLabel = value; }

    [Parameter]
    public string LeftText { get => OffLabel; set => OffLabel = value; }

    [Parameter]
    public T TChecked { get => ValueChecked; set => ValueChecked = value; }

    [Parameter]
    public T TUnChecked { get => ValueUnchecked; set => ValueUnchecked = value; }

    [Parameter]
    public T RightValue { get => ValueChecked; set => ValueChecked = value; }

    [Parameter]
    public T LeftValue { get => ValueUnchecked; set => ValueUnchecked = value; }

    /// <summary>
    /// This is a plain string, not a RenderFragment: it is just one more alias for the on label.
    /// </summary>
    [Parameter]
    public string ChildContentOn { get => OnLabel; set => OnLabel = value; }

    [Parameter]
    public string ChildContentOff { get => OffLabel; set => OffLabel = value; }

    /// <summary>Makes the on and off labels from the checked and unchecked values.</summary>
    [Parameter]
    public Func<object, string> Formatter { get; set; }

    /// <summary>
    /// For example, when checked this yields "switch btn", then Class, then "on btn-" with
    /// OnColor's description. A size class is added only when Size is not Undefined.
    /// </summary>
    protected string Classname => new CssBuilder("switch btn")
        .AddClass(Class)
        .AddClass($"on btn-{OnColor.ToDescriptionString()}", ActualChecked)
        .AddClass($"off btn-{OffColor.ToDescriptionString()}", !ActualChecked)
        .AddClass($"btn-{Size.ToDescriptionString()}", Size != Size.Undefined)
        .Build();

    protected string OnClassname => new CssBuilder($"switch-on btn btn-{OnColor.ToDescriptionString()}")
        .AddClass($"btn-{Size.ToDescriptionString()}", Size != Size.Undefined)
        .Build();

    protected string OffClassname => new CssBuilder($"switch-off btn btn-{OffColor.ToDescriptionString()}")
        .AddClass($"btn-{Size.ToDescriptionString()}", Size != Size.Undefined)
        .Build();

    protected string HandleClassname => new CssBuilder("switch-handle btn btn-light")
        .AddClass($"btn-{Size.ToDescriptionString()}", Size != Size.Undefined)
        .Build();

    /// <summary>
    /// For T = string, a Checked of "TRUE" against a ValueChecked of "true" counts as on, because
    /// of the comparer chosen in OnInitialized.
    /// </summary>
    protected bool ActualChecked => _equalsInternal(Checked, ValueChecked);

    /// <summary>
    /// For T = int, a Checked of 5 is not on, so a click sets it to 1; a further click sets it to
    /// 0. Both callbacks receive the new value before the component re-renders.
    /// </summary>
    private void OnClicked()
    {
        if (Disabled)
        {
            return;
        }

        Checked = ActualChecked ? ValueUnchecked : ValueChecked;

        CheckedChanged?.Invoke(Checked);
        ValueChanged?.Invoke(Checked);


        StateHasChanged();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();


        // Lookup is by the exact type. bool? is listed, but other nullable types such as int? are
        // not, so for those the values come only from parameters.
        if (TogglePredefinedValues.Values.TryGetValue(typeof(T), out var values))
        {
            ValueChecked = (T)values[0];
            ValueUnchecked = (T)values[1];
        }

        // This runs after the table lookup, so the labels describe the final value pair. It runs
        // only once, and it overrides any OnLabel or OffLabel that was passed.
        if (Formatter != null)
        {
            OnLabel = Formatter(ValueChecked);
            OffLabel = Formatter(ValueUnchecked);
        }

        // Strings compare ordinal and case-insensitive. Other types use object.Equals on boxed
        // values, so a bool? of null is never on.
        if (typeof(T) == typeof(string))
        {
            _equalsInternal = (v1, v2) => StringComparer.OrdinalIgnoreCase.Compare(v1, v2) == 0;
        }
        else
        {
            _equalsInternal = (v1, v2) => object.Equals(v1, v2);
        }
    }

    /// <summary>
    /// Index 0 is the checked value and index 1 the unchecked one. Being nested in the generic
    /// Toggle&lt;T&gt;, this class is a separate type for each T, so its static constructor builds
    /// a table once per closed T.
    /// </summary>
    private class TogglePredefinedValues
    {
        public static Dictionary<Type, object[]> Values { get; }


        static TogglePredefinedValues()
        {
            var values = new Dictionary<Type, object[]>();
            values[typeof(bool)] = new object[] { true, false };
            // Lowercase strings combined with the case-insensitive comparison make "True" and
            // "TRUE" count as on as well.
            values[typeof(string)] = new object[] { "true", "false" };
            values[typeof(bool?)] = new object[] { true, false };
            values[typeof(byte)] = new object[] { (byte)1, (byte)0 };
            values[typeof(int)] = new object[] { 1, 0 };
            values[typeof(uint)] = new object[] { 1U, 0U };
            values[typeof(decimal)] = new object[] { 1M, 0M };
            values[typeof(float)] = new object[] { 1F, 0F };
            values[typeof(double)] = new object[] { 1D, 0D };
            values[typeof(long)] = new object[] { 1L, 0L };
            Values = values;
        }
    }
}
