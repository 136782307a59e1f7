// Stand-in for DevExpress.Blazor (not served here): the chart as one small SVG area graph per series,
// with the chart's title, axis title and series names as text.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>What the legend of a chart tells it.</summary>
    public interface IDxChart
    {
        DxChartLegend Legend { get; set; }
    }

    [CascadingTypeParameter(nameof(T))]
    public class DxChart<T> : DxComponent, IDxChart
    {
        [Parameter] public IEnumerable<T> Data { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        public DxChartLegend Legend { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Join("dx-chart", CssClass));
            builder.AddMultipleAttributes(2, Attributes);
            builder.AddAttribute(3, "style", Width == null ? null : $"width: {Width}");
            builder.OpenComponent<CascadingValue<DxChart<T>>>(4);
            builder.AddAttribute(5, "Value", this);
            builder.AddAttribute(6, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    public class DxChartAreaSeries<T, TArgument, TValue> : DxComponent
    {
        [CascadingParameter] private DxChart<T> Chart { get; set; }
        [Parameter] public Expression<Func<T, TArgument>> ArgumentField { get; set; }
        [Parameter] public Expression<Func<T, TValue>> ValueField { get; set; }
        [Parameter] public string Name { get; set; }
        /// <summary>
        /// Every series that sets no color gets SteelBlue here, so several series look alike;
        /// DevExpress gives such series colors from the chart's palette.
        /// </summary>
        [Parameter] public System.Drawing.Color Color { get; set; } = System.Drawing.Color.SteelBlue;
        /// <summary>
        /// Ignored here, as each series draws in its own block; DevExpress puts a series that names
        /// a pane into the DxChartPane of that name.
        /// </summary>
        [Parameter] public string Pane { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private async Task ToggleAsync()
        {
            if (Chart?.Legend?.AllowToggleSeries != true) return;
            Visible = !Visible;
            await VisibleChanged.InvokeAsync(Visible);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var items = Chart?.Data?.ToList() ?? new List<T>();
            var argument = ArgumentField?.Compile();
            var value = ValueField?.Compile();
            var values = value == null ? new List<double>() : items.Select(p => Convert.ToDouble(value(p), CultureInfo.InvariantCulture)).ToList();
            var color = $"rgb({Color.R},{Color.G},{Color.B})";
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dx-chart-series");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "style", $"color: {color}; cursor: pointer; {(Visible ? null : "text-decoration: line-through")}");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, ToggleAsync));
            builder.AddContent(5, $"\u25A0 {Name}");
            if (values.Count > 0) builder.AddContent(6, $" ({values[^1].ToString("0.##", CultureInfo.CurrentCulture)})");
            builder.CloseElement();
            if (Visible && values.Count > 1)
            {
                var max = Math.Max(values.Max(), 1e-9);
                var step = 300d / (values.Count - 1);
                var points = string.Join(" ", values.Select((v, i) =>
                    $"{(i * step).ToString("0.#", CultureInfo.InvariantCulture)},{(100 - v / max * 95).ToString("0.#", CultureInfo.InvariantCulture)}"));
                builder.OpenElement(7, "svg");
                builder.AddAttribute(8, "viewBox", "0 0 300 100");
                builder.AddAttribute(9, "preserveAspectRatio", "none");
                builder.AddAttribute(10, "style", "width: 100%; height: 80px");
                builder.OpenElement(11, "polygon");
                builder.AddAttribute(12, "points", $"0,100 {points} 300,100");
                builder.AddAttribute(13, "fill", color);
                builder.AddAttribute(14, "fill-opacity", "0.4");
                builder.AddAttribute(15, "stroke", color);
                builder.CloseElement();
                builder.CloseElement();
                if (argument != null)
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "d-flex justify-content-between small text-muted");
                    builder.AddMarkupContent(18, $"<span>{System.Net.WebUtility.HtmlEncode(Text(argument(items[0])))}</span><span>{System.Net.WebUtility.HtmlEncode(Text(argument(items[^1])))}</span>");
                    builder.CloseElement();
                }
            }

            builder.AddContent(19, ChildContent);
            builder.CloseElement();
        }
    }

    public class DxChartArgumentAxis : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class DxChartAxisLabel : ComponentBase
    {
        /// <summary>
        /// Ignored here, as no axis labels are drawn, only the first and last argument under each
        /// series; DevExpress shows or hides the axis labels by it.
        /// </summary>
        [Parameter] public bool Visible { get; set; } = true;
    }

    public class DxChartAxisTitle : ComponentBase
    {
        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "small text-muted text-center");
            builder.AddContent(2, Text);
            builder.CloseElement();
        }
    }

    public class DxChartTitle : ComponentBase
    {
        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h6");
            builder.AddContent(1, Text);
            builder.CloseElement();
        }
    }

    public class DxChartPane : ComponentBase
    {
        [Parameter] public string Name { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>Whether clicking a series' name shows or hides it.</summary>
    public class DxChartLegend : ComponentBase
    {
        [CascadingParameter] private IDxChart Chart { get; set; }
        [Parameter] public bool AllowToggleSeries { get; set; }
        /// <summary>
        /// Position and VerticalAlignment are ignored here, as the names stay with their series;
        /// DevExpress places the legend by them.
        /// </summary>
        [Parameter] public RelativePosition Position { get; set; }
        [Parameter] public VerticalEdge VerticalAlignment { get; set; }

        protected override void OnParametersSet()
        {
            if (Chart != null) Chart.Legend = this;
        }
    }
}
