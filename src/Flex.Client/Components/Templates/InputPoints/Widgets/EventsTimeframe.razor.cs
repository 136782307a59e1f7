/*
 * Renders a dashboard widget that charts input-point event counts over a recent timeframe: a tab
 * header with a single "timeline view" tab above a card holding a DevExpress area chart. The chart
 * data comes in through UpdateWidgets, which keeps the first InputPointTimeframe it is given in
 * the widget field and asks for a re-render. BuildRenderTree then reads that field's Datasets and
 * Settings. Until a timeframe arrives, or while any tab other than index 0 is selected, the card
 * renders empty. The selected tab index is kept in a private field and round-trips through the tab
 * control's change callback.
 */
#pragma warning disable CS1998, CS0618
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Templates.InputPoints.Widgets
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Linq.Expressions;
    using Components.Framework;
    using Components.Shared;
    using DataObjects.Dashboard.Widgets;
    using DataObjects.Hardware;
    using DataObjects.Hardware.Enumerations;
    using DevExpress.Blazor;
    using Humanizer;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Newtonsoft.Json.Linq;


    /// <summary>
    /// The DataTemplate attribute pairs this component with the "0:Input" key and the
    /// HardwareTreeItemWidget category, with 0 as its second argument. The Status widget uses the
    /// same key with 1.
    /// </summary>
    [Authorize]
    [DataTemplate("0:Input", 0, Component = typeof(EventsTimeframe), Category = "HardwareTreeItemWidget")]
    public class EventsTimeframe : WidgetItem, ITemplate
    {
        [Parameter]
        public object DataContext { get; set; }

        /// <summary>
        /// Yields null whenever DataContext holds anything other than a HardwareTreeItem.
        /// </summary>
        public HardwareTreeItem Data => DataContext as HardwareTreeItem;

        /// <summary>
        /// Two-way bound to the DxTabs control. The setter stores the new index and schedules a
        /// re-render through InvokeAsync, which lets it run from the tab callback as well as from
        /// outside the renderer's context.
        /// </summary>
        private int ActiveTabIndex
        {
            get => activeTabIndex;
            set
            {
                activeTabIndex = value;
                InvokeAsync(StateHasChanged);
            }
        }

        private int activeTabIndex;

        /// <summary>
        /// Stays null until UpdateWidgets receives a batch containing an InputPointTimeframe. Every
        /// chart attribute below dereferences it, which is why the chart is guarded by a null
        /// check.
        /// </summary>
        private InputPointTimeframe widget;

        /// <summary>
        /// Hand-written render tree. Blazor's diffing matches frames by these sequence literals, so
        /// each number should stay a fixed constant tied to its call site rather than being
        /// computed or reordered at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-item col-12 p-0 flex");
            builder.AddAttribute(2, "data-id", "input-eventtimeframe-widget");

            builder.OpenComponent<DxTabs>(3);
            builder.AddAttribute(4, "CssClass", "grid-item-header");
            builder.AddAttribute(5, "ActiveTabIndex", ActiveTabIndex);
            // Feeds the user's tab choice back through the ActiveTabIndex setter, so the next
            // render picks up the new index.
            builder.AddAttribute(6, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTab>(8);
                tabs.AddAttribute(9, "Text", "timeline view");
                tabs.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(10, "\r\n\r\n    ");

            builder.OpenComponent<Card>(11);
            builder.AddAttribute(12, "Class", "grid-item-content");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(14, "div");
                card.AddAttribute(15, "class", "row");
                card.OpenElement(16, "div");
                card.AddAttribute(17, "class", "col");

                // Only tab 0 exists, so this draws the chart once data is present. With widget
                // null it skips the chart, leaving an empty row and column inside the card.
                if (ActiveTabIndex == 0 && widget != null)
                {
                    card.OpenComponent<DxChart<InputPointTimeframe.Dataset>>(18);
                    // All four series bind to this one collection, each reading a different
                    // integer field against the same Argument label.
                    card.AddAttribute(19, "Data", widget.Datasets);
                    card.AddAttribute(20, "ChildContent", (RenderFragment)(chart =>
                    {
                        chart.OpenComponent<DxChartLegend>(21);
                        chart.AddAttribute(22, "AllowToggleSeries", true);
                        chart.CloseComponent();

                        chart.AddMarkupContent(23, "\r\n                            ");

                        chart.OpenComponent<DxChartArgumentAxis>(24);
                        chart.AddAttribute(25, "ChildContent", (RenderFragment)(axis =>
                        {
                            axis.OpenComponent<DxChartAxisTitle>(26);
                            // Humanizer's ToQuantity pluralises the unit whenever the number is
                            // not 1. For example, Hours = 24 and Interval = 15 give "Past 24 hours
                            // in 15 minutes intervals", while Hours = 1 gives "Past 1 hour in …".
                            axis.AddAttribute(27, "Text",
                                "Past " + "hour".ToQuantity(widget.Settings.Hours, ShowQuantityAs.Numeric) +
                                " in " + "minute".ToQuantity(widget.Settings.Interval, ShowQuantityAs.Numeric) +
                                " intervals");
                            axis.CloseComponent();
                        }));
                        chart.CloseComponent();

                        chart.AddMarkupContent(28, "\r\n                            ");

                        // Area series keyed by the string Argument and the integer Total, the
                        // first of four series that differ only in name, value field, colour and
                        // visibility.
                        chart.OpenComponent<DxChartAreaSeries<InputPointTimeframe.Dataset, string, int>>(29);
                        chart.AddAttribute(30, "Name", "Total");
                        chart.AddAttribute(31, "ArgumentField", (Expression<Func<InputPointTimeframe.Dataset, string>>)(p => p.Argument));
                        chart.AddAttribute(32, "ValueField", (Expression<Func<InputPointTimeframe.Dataset, int>>)(p => p.Total));
                        chart.AddAttribute(33, "Color", Color.FromArgb(0, 127, 163));
                        // Each series' Visible flag comes from the matching boolean in
                        // widget.Settings, so a series switched off there is hidden rather than
                        // removed. The legend's AllowToggleSeries also lets the user hide or show
                        // series.
                        chart.AddAttribute(34, "Visible", widget.Settings.Total);
                        chart.CloseComponent();

                        chart.AddMarkupContent(35, "\r\n                            ");

                        chart.OpenComponent<DxChartAreaSeries<InputPointTimeframe.Dataset, string, int>>(36);
                        chart.AddAttribute(37, "Name", "Armed");
                        chart.AddAttribute(38, "ArgumentField", (Expression<Func<InputPointTimeframe.Dataset, string>>)(p => p.Argument));
                        chart.AddAttribute(39, "ValueField", (Expression<Func<InputPointTimeframe.Dataset, int>>)(p => p.Armed));
                        chart.AddAttribute(40, "Color", Color.FromArgb(35, 165, 83));
                        chart.AddAttribute(41, "Visible", widget.Settings.Armed);
                        chart.CloseComponent();

                        chart.AddMarkupContent(42, "\r\n                            ");

                        chart.OpenComponent<DxChartAreaSeries<InputPointTimeframe.Dataset, string, int>>(43);
                        chart.AddAttribute(44, "Name", "Disarmed");
                        chart.AddAttribute(45, "ArgumentField", (Expression<Func<InputPointTimeframe.Dataset, string>>)(p => p.Argument));
                        chart.AddAttribute(46, "ValueField", (Expression<Func<InputPointTimeframe.Dataset, int>>)(p => p.Disarmed));
                        chart.AddAttribute(47, "Color", Color.FromArgb(255, 152, 0));
                        chart.AddAttribute(48, "Visible", widget.Settings.Disarmed);
                        chart.CloseComponent();

                        chart.AddMarkupContent(49, "\r\n                            ");

                        chart.OpenComponent<DxChartAreaSeries<InputPointTimeframe.Dataset, string, int>>(50);
                        chart.AddAttribute(51, "Name", "Faults");
                        chart.AddAttribute(52, "ArgumentField", (Expression<Func<InputPointTimeframe.Dataset, string>>)(p => p.Argument));
                        chart.AddAttribute(53, "ValueField", (Expression<Func<InputPointTimeframe.Dataset, int>>)(p => p.Faults));
                        chart.AddAttribute(54, "Color", Color.FromArgb(220, 53, 69));
                        chart.AddAttribute(55, "Visible", widget.Settings.Faults);
                        chart.CloseComponent();
                    }));
                    card.CloseComponent();
                }

                card.CloseElement();
                card.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Takes the first InputPointTimeframe in the array and ignores the other widget types and
        /// any later timeframes. It returns false and leaves the current widget untouched when none
        /// is present, including for an empty array.
        /// </summary>
        public override bool UpdateWidgets(IDashboardWidget[] values)
        {
            var found = values.OfType<InputPointTimeframe>().FirstOrDefault();

            if (found == null) return false;

            widget = found;

            // The re-render is marshalled through InvokeAsync, which lets updates pushed from
            // outside the renderer's context reach the UI.
            InvokeAsync(StateHasChanged);

            return true;
        }
    }
}
