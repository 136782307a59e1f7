/*
 * Shows a macro timeline chart for a hardware tree item: a single-tab header above a card. Once
 * data arrives, the card draws up to four area series (Total, Executed, Resumed, NoAction) over a
 * shared string argument. The data does not come through a parameter. UpdateWidgets receives the
 * dashboard widget array, keeps the first MacrosTimeframe and triggers a redraw, so the card stays
 * empty until it has been called. Boolean flags in widget.Settings decide which series are
 * visible, and Settings.Hours and Settings.Interval build the axis title.
 */
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.Client.Components.Templates.Macros.Widget;

[Authorize]
[DataTemplate("0:Macro", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
public class EventsTimeframe : Framework.WidgetItem, ITemplate
{
    /// <summary>
    /// Backing field for ActiveTabIndex; it starts at 0, which is the index of the only tab, so the
    /// chart branch can render as soon as widget is set.
    /// </summary>
    private int activeTabIndex;
    /// <summary>
    /// Holds the last MacrosTimeframe passed to UpdateWidgets; it is null until the first
    /// successful call and is replaced whole on each later one.
    /// </summary>
    private MacrosTimeframe widget;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
        __builder.AddAttribute(2, "data-id", "macro-eventtimeframe-widget");
        __builder.OpenComponent<global::DevExpress.Blazor.DxTabs>(3);
        __builder.AddAttribute(4, "CssClass", "grid-item-header");
        // Two-way binding: DxTabs reads ActiveTabIndex here and writes back through the callback
        // below, whose setter also queues a render.
        __builder.AddAttribute(5, "ActiveTabIndex", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(ActiveTabIndex));
        __builder.AddAttribute<int>(6, "ActiveTabIndexChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ActiveTabIndex = __value, ActiveTabIndex))));
        __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::DevExpress.Blazor.DxTab>(8);
            __builder2.AddAttribute(9, "Text", "timeline view");
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(10, "\r\n\r\n    ");
        __builder.OpenComponent<global::Flex.Client.Components.Shared.Card>(11);
        __builder.AddAttribute(12, "Class", "grid-item-content");
        __builder.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(14, "div");
            __builder2.AddAttribute(15, "class", "row");
            __builder2.OpenElement(16, "div");
            __builder2.AddAttribute(17, "class", "col");
            // Every use of widget.Datasets and widget.Settings sits inside this check, so a null
            // widget is never dereferenced; any tab index other than 0 also leaves the card empty.
            if (ActiveTabIndex == 0 && widget != null)
            {
                // The chart is bound to widget.Datasets; each Dataset supplies the string Argument
                // used as the x value and the four integer counts read by the series.
                global::__Blazor.Flex.Client.Components.Templates.Macros.Widget.EventsTimeframe.TypeInference.CreateDxChart_0(__builder2, 18, 19, widget.Datasets, 20, (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartLegend>(21);
                    // Lets the user hide or show series from the legend, in addition to the
                    // Visible flags taken from Settings.
                    __builder3.AddAttribute(22, "AllowToggleSeries", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(23, "\r\n                            ");
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartArgumentAxis>(24);
                    __builder3.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenComponent<global::DevExpress.Blazor.DxChartAxisTitle>(26);
                        // Humanizer's ToQuantity with Numeric pluralises each unit from its count:
                        // Hours 1 and Interval 15 give "Past 1 hour in 15 minutes intervals", and
                        // Hours 24 and Interval 60 give "Past 24 hours in 60 minutes intervals".
                        __builder4.AddAttribute(27, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>($"Past {(((ToQuantityExtensions.ToQuantity("hour", widget.Settings.Hours, ShowQuantityAs.Numeric))))} in {(((ToQuantityExtensions.ToQuantity("minute", widget.Settings.Interval, ShowQuantityAs.Numeric))))} intervals"));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(28, "\r\n                            ");
                    // Each series uses p => p.Argument as its x value and reads one count. Visible
                    // follows the matching Settings flag, so a false flag hides the series even
                    // though its data is still bound. Colors are fixed RGB values.
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartAreaSeries<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String, System.Int32>>(29);
                    __builder3.AddAttribute(30, "Name", "Total");
                    __builder3.AddAttribute(31, "ArgumentField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>)(p => p.Argument)));
                    __builder3.AddAttribute(32, "ValueField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>)(p => p.Total)));
                    __builder3.AddAttribute(33, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Drawing.Color>(System.Drawing.Color.FromArgb(0, 127, 163)));
                    __builder3.AddAttribute(34, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(widget.Settings.Total));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(35, "\r\n                            ");
                    // Executed counts, shown when Settings.Executed is true, drawn in RGB
                    // 35,165,83.
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartAreaSeries<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String, System.Int32>>(36);
                    __builder3.AddAttribute(37, "Name", "Executed");
                    __builder3.AddAttribute(38, "ArgumentField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>)(p => p.Argument)));
                    __builder3.AddAttribute(39, "ValueField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>)(p => p.Executed)));
                    __builder3.AddAttribute(40, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Drawing.Color>(System.Drawing.Color.FromArgb(35, 165, 83)));
                    __builder3.AddAttribute(41, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(widget.Settings.Executed));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(42, "\r\n                            ");
                    // Resumed counts, shown when Settings.Resumed is true, drawn in RGB 255,152,0.
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartAreaSeries<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String, System.Int32>>(43);
                    __builder3.AddAttribute(44, "Name", "Resumed");
                    __builder3.AddAttribute(45, "ArgumentField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>)(p => p.Argument)));
                    __builder3.AddAttribute(46, "ValueField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>)(p => p.Resumed)));
                    __builder3.AddAttribute(47, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Drawing.Color>(System.Drawing.Color.FromArgb(255, 152, 0)));
                    __builder3.AddAttribute(48, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(widget.Settings.Resumed));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(49, "\r\n                            ");
                    // NoAction counts, shown when Settings.NoAction is true, drawn in RGB
                    // 220,53,69.
                    __builder3.OpenComponent<global::DevExpress.Blazor.DxChartAreaSeries<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String, System.Int32>>(50);
                    __builder3.AddAttribute(51, "Name", "NoAction");
                    __builder3.AddAttribute(52, "ArgumentField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.String>>)(p => p.Argument)));
                    __builder3.AddAttribute(53, "ValueField", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>>((System.Linq.Expressions.Expression<System.Func<Flex.Client.DataObjects.Dashboard.Widgets.MacrosTimeframe.Dataset, System.Int32>>)(p => p.NoAction)));
                    __builder3.AddAttribute(54, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Drawing.Color>(System.Drawing.Color.FromArgb(220, 53, 69)));
                    __builder3.AddAttribute(55, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(widget.Settings.NoAction));
                    __builder3.CloseComponent();
                }
                ));
            }
            // The close calls mirror the opens in reverse: first the col div, then the row div,
            // then the Card and the outer div below.
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    [Microsoft.AspNetCore.Components.Parameter]
    public object DataContext { get; set; }
    public HardwareTreeItem Data => DataContext as HardwareTreeItem;

    /// <summary>
    /// The setter stores the index and then queues StateHasChanged through InvokeAsync, so a tab
    /// change redraws whether it comes from the tab callback or from code.
    /// </summary>
    private int ActiveTabIndex
    {
        get => activeTabIndex;
        set { activeTabIndex = value; InvokeAsync(StateHasChanged); }
    }

    /// <summary>
    /// Filters the array by type and keeps the first MacrosTimeframe; for [other, A, B] where A and
    /// B are timelines, A is used. With no timeline it returns false and leaves the current widget
    /// as it is, so an update without one does not clear the chart.
    /// </summary>
    public override bool UpdateWidgets(IDashboardWidget[] values)
    {
        var timeline = values.OfType<MacrosTimeframe>().FirstOrDefault();
        if (timeline is null)
        {
            return false;
        }

        // redraw the widget
        widget = timeline;
        // InvokeAsync runs StateHasChanged on the component's renderer context; the task is not
        // awaited, so this method returns true before the redraw takes place.
        InvokeAsync(StateHasChanged);

        return true;
    }
}
