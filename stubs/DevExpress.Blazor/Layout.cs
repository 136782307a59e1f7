// Stand-in for DevExpress.Blazor (not served here): form layout, grid layout, tabs, pager and button
// as Bootstrap rows, columns, nav tabs and pagination.
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public class DxFormLayout : DxComponent
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public CaptionPosition CaptionPosition { get; set; } = CaptionPosition.Vertical;
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Join("form-row dx-form-layout", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.OpenComponent<CascadingValue<DxFormLayout>>(3);
            builder.AddAttribute(4, "Value", this);
            builder.AddAttribute(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// One captioned field of a form layout: its template, or else an input for the named property of
    /// the layout's Data.
    /// </summary>
    public class DxFormLayoutItem : DxComponent
    {
        [CascadingParameter] private DxFormLayout Layout { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public int ColSpanMd { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public bool BeginRow { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public RenderFragment<object> Template { get; set; }
        [Parameter] public RenderFragment<object> ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            if (BeginRow) builder.AddMarkupContent(0, "<div class=\"w-100\"></div>");
            var horizontal = Layout?.CaptionPosition == CaptionPosition.Horizontal;
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", Join("form-group", ColSpanMd > 0 ? $"col-md-{ColSpanMd}" : "col-12", horizontal ? "d-flex align-items-center" : null, CssClass));
            builder.AddMultipleAttributes(3, Attributes);
            if (!string.IsNullOrEmpty(Caption))
            {
                builder.OpenElement(4, "label");
                builder.AddAttribute(5, "class", horizontal ? "mr-2 mb-0" : null);
                builder.AddContent(6, Caption);
                builder.CloseElement();
            }

            var fragment = Template ?? ChildContent;
            if (fragment != null) builder.AddContent(7, fragment(Layout?.Data));
            else if (!string.IsNullOrEmpty(Field)) BuildFieldEditor(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// This stub makes only a checkbox, an enum select, or a text or number input. A DateTime
        /// field gets a plain text box here, while the real form layout generates a date editor for
        /// it.
        /// </summary>
        private void BuildFieldEditor(RenderTreeBuilder builder)
        {
            var data = Layout?.Data;
            var property = data?.GetType().GetProperty(Field, BindingFlags.Public | BindingFlags.Instance);
            if (property == null) return;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var value = property.GetValue(data);
            void Set(object v)
            {
                property.SetValue(data, v);
                StateHasChanged();
            }

            if (type == typeof(bool))
            {
                builder.OpenElement(10, "input");
                builder.AddAttribute(11, "type", "checkbox");
                builder.AddAttribute(12, "class", "ml-2");
                builder.AddAttribute(13, "checked", value is true);
                builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Set(e.Value is true)));
                builder.CloseElement();
            }
            else if (type.IsEnum)
            {
                builder.OpenElement(20, "select");
                builder.AddAttribute(21, "class", "form-control");
                builder.AddAttribute(22, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Set(Enum.Parse(type, e.Value?.ToString() ?? string.Empty))));
                foreach (var name in Enum.GetNames(type))
                {
                    builder.OpenElement(23, "option");
                    builder.AddAttribute(24, "value", name);
                    builder.AddAttribute(25, "selected", name == value?.ToString());
                    builder.AddContent(26, name);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                var numeric = type != typeof(string) && type.IsPrimitive;
                builder.OpenElement(30, "input");
                builder.AddAttribute(31, "type", numeric ? "number" : "text");
                builder.AddAttribute(32, "class", "form-control");
                builder.AddAttribute(33, "value", Convert.ToString(value, CultureInfo.InvariantCulture));
                builder.AddAttribute(34, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    var text = e.Value?.ToString();
                    Set(string.IsNullOrEmpty(text) && type != typeof(string) ? null : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
                }));
                builder.CloseElement();
            }
        }
    }

    public class DxFormLayoutGroup : DxComponent
    {
        [Parameter] public string Caption { get; set; }
        [Parameter] public int ColSpanMd { get; set; } = 12;
        [Parameter] public FormLayoutGroupDecoration Decoration { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment Items { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var card = Decoration != FormLayoutGroupDecoration.None;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Join($"col-md-{ColSpanMd} mb-3", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", card ? "card" : null);
            if (HeaderTemplate != null || !string.IsNullOrEmpty(Caption))
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", card ? "card-header" : "font-weight-bold mb-2");
                if (HeaderTemplate != null) builder.AddContent(7, HeaderTemplate);
                else builder.AddContent(8, Caption);
                builder.CloseElement();
            }

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", card ? "card-body form-row" : "form-row");
            builder.AddContent(11, Items);
            builder.AddContent(12, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class DxTabs : DxComponent
    {
        private readonly List<DxTab> _tabs = new();

        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal int Register(DxTab tab)
        {
            if (!_tabs.Contains(tab)) _tabs.Add(tab);
            return _tabs.IndexOf(tab);
        }

        internal void Unregister(DxTab tab) => _tabs.Remove(tab);

        internal async Task ActivateAsync(DxTab tab)
        {
            ActiveTabIndex = _tabs.IndexOf(tab);
            await ActiveTabIndexChanged.InvokeAsync(ActiveTabIndex);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", Join("nav nav-tabs", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.OpenComponent<CascadingValue<DxTabs>>(3);
            builder.AddAttribute(4, "Value", this);
            builder.AddAttribute(5, "IsFixed", true);
            builder.AddAttribute(6, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    public class DxTab : DxComponent, IDisposable
    {
        [CascadingParameter] private DxTabs Tabs { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            var index = Tabs?.Register(this) ?? -1;
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", Join("nav-item", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "class", Join("nav-link", index == Tabs?.ActiveTabIndex ? "active" : null));
            builder.AddAttribute(5, "href", "javascript:void(0)");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Tabs?.ActivateAsync(this) ?? Task.CompletedTask));
            builder.AddContent(7, Text);
            builder.CloseElement();
            builder.CloseElement();
        }

        public void Dispose() => Tabs?.Unregister(this);
    }

    public class DxPager : DxComponent
    {
        [Parameter] public int ActivePageIndex { get; set; }
        [Parameter] public EventCallback<int> ActivePageIndexChanged { get; set; }
        [Parameter] public int PageCount { get; set; }
        [Parameter] public EventCallback<int> PageCountChanged { get; set; }
        /// <summary>How many page buttons show at most (its callers pass it as text).</summary>
        [Parameter] public string CollapseButtonCount { get; set; }

        private async Task GoToAsync(int index)
        {
            if (index < 0 || index >= PageCount || index == ActivePageIndex) return;
            ActivePageIndex = index;
            await ActivePageIndexChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (PageCount <= 1) return;
            var count = int.TryParse(CollapseButtonCount, out var c) && c > 0 ? c : 10;
            var first = Math.Max(0, Math.Min(ActivePageIndex - count / 2, PageCount - count));
            var last = Math.Min(PageCount - 1, first + count - 1);
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", Join("pagination mb-0", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            BuildButton(builder, "\u2039", ActivePageIndex - 1, ActivePageIndex == 0, false);
            for (var i = first; i <= last; i++)
                BuildButton(builder, (i + 1).ToString(), i, false, i == ActivePageIndex);
            BuildButton(builder, "\u203A", ActivePageIndex + 1, ActivePageIndex >= PageCount - 1, false);
            builder.CloseElement();
        }

        private void BuildButton(RenderTreeBuilder builder, string text, int index, bool disabled, bool active)
        {
            builder.OpenElement(10, "li");
            builder.AddAttribute(11, "class", Join("page-item", disabled ? "disabled" : null, active ? "active" : null));
            builder.OpenElement(12, "a");
            builder.AddAttribute(13, "class", "page-link");
            builder.AddAttribute(14, "href", "javascript:void(0)");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create(this, () => GoToAsync(index)));
            builder.AddContent(16, text);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class DxButton : DxComponent
    {
        [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }
        [Parameter] public ButtonRenderStyle RenderStyle { get; set; }
        [Parameter] public ButtonRenderStyleMode RenderStyleMode { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = RenderStyle.ToString().ToLowerInvariant();
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", Join("btn", RenderStyleMode switch
            {
                ButtonRenderStyleMode.Outline => "btn-outline-" + style,
                ButtonRenderStyleMode.Text => "btn-link text-" + style,
                _ => "btn-" + style
            }, CssClass));
            builder.AddMultipleAttributes(3, Attributes);
            builder.AddAttribute(4, "onclick", Click);
            builder.AddContent(5, Text);
            builder.AddContent(6, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>A CSS grid; its rows and columns give the track sizes, its items their cells.</summary>
    public class DxGridLayout : DxComponent
    {
        internal readonly List<DxGridLayoutRow> RowList = new();
        internal readonly List<DxGridLayoutColumn> ColumnList = new();

        [Parameter] public RenderFragment Rows { get; set; }
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public RenderFragment Items { get; set; }

        internal void Changed() => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            string Tracks(IEnumerable<string> sizes) => string.Join(" ", sizes.Select(s => string.IsNullOrEmpty(s) ? "1fr" : s));
            builder.OpenComponent<CascadingValue<DxGridLayout>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "IsFixed", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(4, Rows);
                content.AddContent(5, Columns);
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", CssClass);
                content.AddMultipleAttributes(8, Attributes);
                content.AddAttribute(9, "style", $"display: grid; grid-template-rows: {Tracks(RowList.Select(r => r.Height))}; " +
                                                 $"grid-template-columns: {Tracks(ColumnList.Select(c => c.Visible ? c.Width : "0"))}");
                content.AddContent(10, Items);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    public class DxGridLayoutRow : ComponentBase, IDisposable
    {
        [CascadingParameter] private DxGridLayout Layout { get; set; }
        [Parameter] public string Height { get; set; }

        protected override void OnInitialized()
        {
            Layout?.RowList.Add(this);
            Layout?.Changed();
        }

        public void Dispose() => Layout?.RowList.Remove(this);
    }

    public class DxGridLayoutColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] private DxGridLayout Layout { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void OnInitialized()
        {
            Layout?.ColumnList.Add(this);
            Layout?.Changed();
        }

        protected override void OnParametersSet() => Layout?.Changed();

        public void Dispose() => Layout?.ColumnList.Remove(this);
    }

    public class DxGridLayoutItem : DxComponent
    {
        [Parameter] public int Row { get; set; }
        [Parameter] public int Column { get; set; }
        [Parameter] public int RowSpan { get; set; } = 1;
        [Parameter] public int ColumnSpan { get; set; } = 1;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public RenderFragment Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssClass);
            builder.AddMultipleAttributes(2, Attributes);
            builder.AddAttribute(3, "style", $"grid-row: {Row + 1} / span {RowSpan}; grid-column: {Column + 1} / span {ColumnSpan}; overflow: auto");
            builder.AddContent(4, Template);
            builder.CloseElement();
        }
    }
}
