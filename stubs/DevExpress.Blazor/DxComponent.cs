// Stand-in for DevExpress.Blazor (not served here): the base of the components and the editors'
// value plumbing (two-way binding, validation of the bound field).
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    public abstract class DxComponent : ComponentBase
    {
        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> Attributes { get; set; }

        [Parameter] public string CssClass { get; set; }

        internal static string Join(params string[] classes) =>
            string.Join(" ", classes.Where(c => !string.IsNullOrWhiteSpace(c)));

        /// <summary>The named property's value of an item; the item itself without a name.</summary>
        internal static object Field(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return item;
            return item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
        }

        /// <summary>A value as T, converting between number types (a short key for an int value).</summary>
        internal static T As<T>(object value)
        {
            if (value is T typed) return typed;
            if (value == null) return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        internal static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    }

    /// <summary>An editor of one value: sets it, tells its owner and the form's EditContext.</summary>
    public abstract class DxEditor<TValue> : DxComponent
    {
        [CascadingParameter] private EditContext EditContext { get; set; }

        [Parameter] public bool ReadOnly { get; set; }

        [Parameter] public bool Enabled { get; set; } = true;

        [Parameter] public string NullText { get; set; }

        protected abstract TValue CurrentValue { get; }

        protected abstract EventCallback<TValue> CurrentValueChanged { get; }

        protected abstract Expression<Func<TValue>> CurrentValueExpression { get; }

        protected async Task SetValueAsync(TValue value)
        {
            await CurrentValueChanged.InvokeAsync(value);
            if (EditContext != null && CurrentValueExpression != null)
                EditContext.NotifyFieldChanged(FieldIdentifier.Create(CurrentValueExpression));
        }

        protected string EditorClass(string baseClass)
        {
            var invalid = EditContext != null && CurrentValueExpression != null &&
                          EditContext.GetValidationMessages(FieldIdentifier.Create(CurrentValueExpression)).Any();
            return Join(baseClass, invalid ? "is-invalid" : null, CssClass);
        }

        protected void AddCommonAttributes(RenderTreeBuilder builder)
        {
            builder.AddMultipleAttributes(100, Attributes);
            builder.AddAttribute(101, "readonly", ReadOnly);
            builder.AddAttribute(102, "disabled", !Enabled);
            builder.AddAttribute(103, "placeholder", NullText);
        }

        /// <summary>Reads text typed by the user as a TValue; an empty text is the default.</summary>
        protected static bool TryParse(string text, out TValue value)
        {
            if (string.IsNullOrEmpty(text))
            {
                value = default;
                return true;
            }

            return BindConverter.TryConvertTo(text, CultureInfo.CurrentCulture, out value);
        }
    }
}
