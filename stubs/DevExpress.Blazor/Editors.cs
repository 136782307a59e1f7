// Stand-in for DevExpress.Blazor (not served here): text, memo, spin, date and check box editors as
// plain inputs.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    public class DxTextBox : DxEditor<string>
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public Expression<Func<string>> TextExpression { get; set; }
        /// <summary>
        /// Ignored here; DevExpress sizes the editor by it.
        /// </summary>
        [Parameter] public SizeMode? SizeMode { get; set; }

        protected override string CurrentValue => Text;
        protected override EventCallback<string> CurrentValueChanged => TextChanged;
        protected override Expression<Func<string>> CurrentValueExpression => TextExpression;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "class", EditorClass("form-control"));
            AddCommonAttributes(builder);
            builder.AddAttribute(3, "value", Text);
            builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder<string>(this, v => SetValueAsync(v), Text));
            builder.CloseElement();
        }
    }

    public class DxMemo : DxEditor<string>
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public Expression<Func<string>> TextExpression { get; set; }
        [Parameter] public int Rows { get; set; } = 3;

        protected override string CurrentValue => Text;
        protected override EventCallback<string> CurrentValueChanged => TextChanged;
        protected override Expression<Func<string>> CurrentValueExpression => TextExpression;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "textarea");
            builder.AddAttribute(1, "class", EditorClass("form-control"));
            builder.AddAttribute(2, "rows", Rows);
            AddCommonAttributes(builder);
            builder.AddAttribute(3, "value", Text);
            builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder<string>(this, v => SetValueAsync(v), Text));
            builder.CloseElement();
        }
    }

    public class DxSpinEdit<T> : DxEditor<T>
    {
        [Parameter] public T Value { get; set; }
        [Parameter] public EventCallback<T> ValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> ValueExpression { get; set; }
        [Parameter] public T MinValue { get; set; }
        [Parameter] public T MaxValue { get; set; }

        protected override T CurrentValue => Value;
        protected override EventCallback<T> CurrentValueChanged => ValueChanged;
        protected override Expression<Func<T>> CurrentValueExpression => ValueExpression;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "number");
            builder.AddAttribute(2, "class", EditorClass("form-control"));
            AddCommonAttributes(builder);
            // Equal bounds, as when neither is set, add no range here; and the browser does not
            // hold back a typed number outside min and max, which the handler below passes on,
            // while DevExpress keeps the value within MinValue and MaxValue.
            if (!EqualityComparer<T>.Default.Equals(MinValue, MaxValue))
            {
                builder.AddAttribute(3, "min", Convert.ToString(MinValue, CultureInfo.InvariantCulture));
                builder.AddAttribute(4, "max", Convert.ToString(MaxValue, CultureInfo.InvariantCulture));
            }

            builder.AddAttribute(5, "value", Convert.ToString(Value, CultureInfo.InvariantCulture));
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                if (BindConverter.TryConvertTo(e.Value?.ToString(), CultureInfo.InvariantCulture, out T value) || string.IsNullOrEmpty(e.Value?.ToString()))
                    await SetValueAsync(value);
            }));
            builder.CloseElement();
        }
    }

    public class DxDateEdit<T> : DxEditor<T>
    {
        [Parameter] public T Date { get; set; }
        [Parameter] public EventCallback<T> DateChanged { get; set; }
        [Parameter] public Expression<Func<T>> DateExpression { get; set; }
        [Parameter] public bool TimeSectionVisible { get; set; }

        protected override T CurrentValue => Date;
        protected override EventCallback<T> CurrentValueChanged => DateChanged;
        protected override Expression<Func<T>> CurrentValueExpression => DateExpression;

        private string Format => TimeSectionVisible ? "yyyy-MM-ddTHH:mm" : "yyyy-MM-dd";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            // The browser's own date input stands in for the DevExpress drop-down calendar.
            builder.AddAttribute(1, "type", TimeSectionVisible ? "datetime-local" : "date");
            builder.AddAttribute(2, "class", EditorClass("form-control"));
            AddCommonAttributes(builder);
            builder.AddAttribute(3, "value", BindConverter.FormatValue(Date is DateTime date && date != DateTime.MinValue ? date : null, Format, CultureInfo.InvariantCulture));
            builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var text = e.Value?.ToString();
                if (string.IsNullOrEmpty(text)) await SetValueAsync(default);
                else if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)) await SetValueAsync((T)(object)value);
            }));
            builder.CloseElement();
        }
    }

    public class DxCheckBox<T> : DxEditor<T>
    {
        [Parameter] public T Checked { get; set; }
        [Parameter] public EventCallback<T> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<T>> CheckedExpression { get; set; }
        [Parameter] public LabelPosition LabelPosition { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override T CurrentValue => Checked;
        protected override EventCallback<T> CurrentValueChanged => CheckedChanged;
        protected override Expression<Func<T>> CurrentValueExpression => CheckedExpression;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", Join("form-check-label", CssClass));
            if (LabelPosition == LabelPosition.Left) builder.AddContent(2, ChildContent);
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "class", "mx-1");
            builder.AddMultipleAttributes(6, Attributes);
            // A null value shows as unchecked and a click stores only true or false; DevExpress
            // shows null as the indeterminate state.
            builder.AddAttribute(7, "checked", Checked is true);
            builder.AddAttribute(8, "disabled", ReadOnly || !Enabled);
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync((T)(object)(e.Value is true))));
            builder.CloseElement();
            if (LabelPosition != LabelPosition.Left) builder.AddContent(10, ChildContent);
            builder.CloseElement();
        }
    }
}
