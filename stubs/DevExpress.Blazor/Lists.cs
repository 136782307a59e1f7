// Stand-in for DevExpress.Blazor (not served here): combo box, list box and tag box over a list of
// items, as a select element and a list of checkable rows.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>
    /// AllowUserInput and ClearButtonDisplayMode are ignored here. A plain select takes no typed
    /// text and has no clear button, unlike the real combo box, which offers both. The empty first
    /// option is the only way to clear the value.
    /// </summary>
    public class DxComboBox<TData, TValue> : DxEditor<TValue>
    {
        private IEnumerable<TData> _asyncData;

        [Parameter] public IEnumerable<TData> Data { get; set; }
        [Parameter] public Func<CancellationToken, Task<IEnumerable<TData>>> DataAsync { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public Action<TData> SelectedItemChanged { get; set; }
        [Parameter] public ListRenderMode ListRenderMode { get; set; }
        [Parameter] public DataEditorClearButtonDisplayMode ClearButtonDisplayMode { get; set; }
        [Parameter] public bool AllowUserInput { get; set; }

        protected override TValue CurrentValue => Value;
        protected override EventCallback<TValue> CurrentValueChanged => ValueChanged;
        protected override Expression<Func<TValue>> CurrentValueExpression => ValueExpression;

        private List<TData> Items => (Data ?? _asyncData ?? Enumerable.Empty<TData>()).ToList();

        protected override async Task OnParametersSetAsync()
        {
            if (Data == null && DataAsync != null && _asyncData == null)
                _asyncData = await DataAsync(CancellationToken.None);
        }

        private TValue ValueOf(TData item) => As<TValue>(Field(item, ValueFieldName));

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var items = Items;
            var selected = items.FindIndex(p => EqualityComparer<TValue>.Default.Equals(ValueOf(p), Value));
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "class", EditorClass("form-control"));
            builder.AddMultipleAttributes(2, Attributes);
            builder.AddAttribute(3, "disabled", ReadOnly || !Enabled);
            builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var index = int.TryParse(e.Value?.ToString(), out var i) ? i : -1;
                var item = index >= 0 && index < items.Count ? items[index] : default;
                await SetValueAsync(index >= 0 ? ValueOf(item) : default);
                SelectedItemChanged?.Invoke(item);
            }));
            builder.OpenElement(5, "option");
            builder.AddAttribute(6, "value", "-1");
            builder.AddAttribute(7, "selected", selected < 0);
            builder.AddContent(8, NullText ?? string.Empty);
            builder.CloseElement();
            for (var i = 0; i < items.Count; i++)
            {
                builder.OpenElement(9, "option");
                builder.AddAttribute(10, "value", i.ToString());
                builder.AddAttribute(11, "selected", i == selected);
                builder.AddContent(12, Text(Field(items[i], TextFieldName)));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    public class DxListBox<TData, TValue> : DxEditor<TValue>
    {
        [Parameter] public IEnumerable<TData> Data { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public IEnumerable<TValue> Values { get; set; }
        [Parameter] public EventCallback<IEnumerable<TValue>> ValuesChanged { get; set; }
        [Parameter] public Expression<Func<IEnumerable<TValue>>> ValuesExpression { get; set; }
        [Parameter] public ListBoxSelectionMode SelectionMode { get; set; } = ListBoxSelectionMode.Single;
        [Parameter] public bool ShowCheckboxes { get; set; }
        [Parameter] public RenderFragment<TData> ItemTemplate { get; set; }
        /// <summary>
        /// Columns is never rendered in this stub, so each row shows only the TextFieldName text.
        /// The real list box shows one cell per column.
        /// </summary>
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public ListRenderMode ListRenderMode { get; set; }
        [Parameter] public Action<IEnumerable<TData>> SelectedItemsChanged { get; set; }

        protected override TValue CurrentValue => Value;
        protected override EventCallback<TValue> CurrentValueChanged => ValueChanged;
        protected override Expression<Func<TValue>> CurrentValueExpression => ValueExpression;

        protected virtual bool Multiple => SelectionMode == ListBoxSelectionMode.Multiple;

        private TValue ValueOf(TData item) => As<TValue>(Field(item, ValueFieldName));

        private bool IsSelected(TData item) => Multiple
            ? Values?.Contains(ValueOf(item)) == true
            : EqualityComparer<TValue>.Default.Equals(ValueOf(item), Value);

        private async Task ToggleAsync(TData item)
        {
            if (ReadOnly) return;
            var items = (Data ?? Enumerable.Empty<TData>()).ToList();
            if (Multiple)
            {
                var value = ValueOf(item);
                var values = (Values ?? Enumerable.Empty<TValue>()).ToList();
                if (!values.Remove(value)) values.Add(value);
                Values = values;
                await ValuesChanged.InvokeAsync(values);
                SelectedItemsChanged?.Invoke(items.Where(IsSelected).ToList());
            }
            else
            {
                Value = ValueOf(item);
                await SetValueAsync(Value);
                SelectedItemsChanged?.Invoke(new[] { item });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Join("list-group", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.AddAttribute(3, "style", "overflow-y: auto");
            foreach (var item in Data ?? Enumerable.Empty<TData>())
            {
                var selected = IsSelected(item);
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", Join("list-group-item list-group-item-action", selected && !ShowCheckboxes ? "active" : null));
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => ToggleAsync(item)));
                if (ShowCheckboxes)
                {
                    builder.OpenElement(7, "input");
                    builder.AddAttribute(8, "type", "checkbox");
                    builder.AddAttribute(9, "class", "mr-2");
                    builder.AddAttribute(10, "checked", selected);
                    builder.CloseElement();
                }

                if (ItemTemplate != null) builder.AddContent(11, ItemTemplate(item));
                else builder.AddContent(12, Text(Field(item, TextFieldName)));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    /// <summary>A list box whose items are all checkable and which keeps several values.</summary>
    public class DxTagBox<TData, TValue> : DxListBox<TData, TValue>
    {
        protected override bool Multiple => true;

        protected override void OnParametersSet() => ShowCheckboxes = true;
    }

    /// <summary>A column of a list box; the list shows its items' text.</summary>
    public class DxListEditorColumn : ComponentBase
    {
        [Parameter] public string FieldName { get; set; }
        [Parameter] public string Caption { get; set; }
    }
}
