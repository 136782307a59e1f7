/*
 * Renders a modal, built by hand on a render tree, where the user picks one metric from a tree of
 * cascaded metric contexts and views it in a chart at a chosen size. OnParametersSet builds the
 * tree once metrics are available. The modal body renders the tree view and chart only while the
 * showing flag is set, and selecting a metric leaf pushes it to the captured chart through Update.
 * Show and Hide are called from outside, so the modal reference captured during rendering must
 * exist before either runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Dashboard.Metrics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Dashboard;

[Authorize]
public class DashboardChartModal : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render
    /// completes; Show and Hide dereference it.
    /// </summary>
    private BSModal Modal;
    /// <summary>
    /// Holds the last metric sent to the chart. SelectionChanged compares against it with != to
    /// skip redundant updates, and Hide clears it.
    /// </summary>
    private BaseMetric SelectedMetric;
    /// <summary>
    /// Set only when the body renders the chart column, which happens only while showing is true.
    /// </summary>
    private DashboardChart Chart;
    private bool showing = false;
    private List<TreeNode> TreeNodes = new();
    /// <summary>
    /// Passed to the chart as its Size and changed by the size buttons. It starts at Medium and
    /// keeps its value across closing and reopening, because Hide does not reset it.
    /// </summary>
    private ChartSize ChartSize = ChartSize.Medium;

    [CascadingParameter]
    public List<Context> Metrics { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Class", "modal-partial-full");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderModalContent);
        builder.AddComponentReferenceCapture(3, value => Modal = (BSModal)value);
        builder.CloseComponent();
    }

    private void RenderModalContent(RenderTreeBuilder builder) {
        builder.OpenComponent<BSModalHeader>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(header => header.AddContent(0, "Dashboard Widgets")));
        builder.CloseComponent();

        builder.OpenComponent<BSModalBody>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();

        builder.OpenComponent<BSModalFooter>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderFooter);
        builder.CloseComponent();
    }

    /// <summary>
    /// Returning early while hidden keeps the tree view and chart out of the render tree. They are
    /// therefore created fresh each time the modal opens, and Chart is not captured before Show.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder) {
        if (!showing)
            return;

        builder.OpenComponent<BSRow>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(row => {
            row.OpenComponent<BSCol>(0);
            row.AddAttribute(1, "XS", "3");
            row.AddAttribute(2, "Class", "col-overflow");
            row.AddAttribute(3, "ChildContent", (RenderFragment)RenderMetricTree);
            row.CloseComponent();

            row.OpenComponent<BSCol>(4);
            row.AddAttribute(5, "XS", "9");
            row.AddAttribute(6, "ChildContent", (RenderFragment)RenderChartColumn);
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderMetricTree(RenderTreeBuilder builder) {
        // Metric leaves yield null children, which stops expansion; only TreeNode items have
        // children.
        Expression<Func<object, IEnumerable>> childrenExpression =
            dataItem => dataItem is TreeNode ? ((TreeNode)dataItem).Children : null;
        Expression<Func<object, string>> textExpression = dataItem => GetNodeText(dataItem);

        builder.OpenComponent<DxTreeView>(0);
        builder.AddAttribute(1, "AllowSelectNodes", true);
        builder.AddAttribute(2, "SelectionChanged", new Action<TreeViewNodeEventArgs>(SelectionChanged));
        builder.AddAttribute(3, "CollapseButtonIconCssClass", "fas fa-chevron-down");
        builder.AddAttribute(4, "ExpandButtonIconCssClass", "fas fa-chevron-right");
        builder.AddAttribute(5, "Data", (IEnumerable)TreeNodes);
        builder.AddAttribute(6, "ChildrenExpression", childrenExpression);
        builder.AddAttribute(7, "TextExpression", textExpression);
        builder.CloseComponent();
    }

    private void RenderChartColumn(RenderTreeBuilder builder) {
        builder.OpenComponent<BSRow>(0);
        builder.AddAttribute(1, "Class", "justify-content-center align-self-start");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row => {
            row.OpenComponent<BSButtonGroup>(0);
            row.AddAttribute(1, "ChildContent", (RenderFragment)(group => {
                RenderSizeButton(group, ChartSize.Small, "Small");
                RenderSizeButton(group, ChartSize.Medium, "Medium");
                RenderSizeButton(group, ChartSize.Large, "Large");
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<BSRow>(3);
        builder.AddAttribute(4, "Class", "justify-content-center align-items-center h-100");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(row => {
            row.OpenComponent<DashboardChart>(0);
            row.AddAttribute(1, "Size", ChartSize);
            row.AddComponentReferenceCapture(2, value => Chart = (DashboardChart)value);
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderSizeButton(RenderTreeBuilder builder, ChartSize size, string text) {
        builder.OpenComponent<BSButton>(0);
        builder.AddAttribute(1, "Class", ChartSize == size ? "active" : string.Empty);
        builder.AddAttribute(2, "Color", BlazorStrap.Color.Secondary);
        // The callback is bound to this component, so after a click sets ChartSize the modal
        // re-renders. The active class moves to the clicked button and the chart receives the new
        // Size.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ChartSize = size));
        builder.AddAttribute(4, "IsActive", ChartSize == size);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(button => button.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both buttons close the modal through Hide, which also clears the selected metric.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder) {
        builder.OpenComponent<BSButton>(0);
        builder.AddAttribute(1, "Color", BlazorStrap.Color.Success);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Close")));
        builder.CloseComponent();

        builder.OpenComponent<BSButton>(4);
        builder.AddAttribute(5, "Color", BlazorStrap.Color.Secondary);
        builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Hide));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Save Changes")));
        builder.CloseComponent();
    }

    /// <summary>
    /// showing must be set before rendering so the body draws the tree. InvokeAsync runs
    /// StateHasChanged on the renderer's context because this is called from another component's
    /// code rather than from this component's own event.
    /// </summary>
    public void Show() {
        showing = true;
        Modal.Show();
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Clearing SelectedMetric lets the first pick after reopening reach Chart.Update, even if it
    /// is the same metric as before.
    /// </summary>
    public void Hide() {
        Modal.Hide();
        showing = false;
        SelectedMetric = null;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Category and context nodes are TreeNode items and are ignored. Only metric leaves update the
    /// chart, and picking the current metric again does nothing.
    /// </summary>
    protected void SelectionChanged(TreeViewNodeEventArgs e) {
        if (e.NodeInfo.DataItem is BaseMetric metric && SelectedMetric != metric) {
            SelectedMetric = metric;
            Chart.Update(SelectedMetric);
        }
    }

    /// <summary>
    /// Items of any other type show as empty text.
    /// </summary>
    private string GetNodeText(object dataItem) {
        if (dataItem is TreeNode treeNode)
            return treeNode.Name;
        if (dataItem is BaseMetric metric)
            return metric.SimpleName;

        return "";
    }

    protected override void OnParametersSet() {
        // Once the tree holds any metrics, it is not rebuilt
        if (TreeNodes.SelectMany(p => p.Children).OfType<TreeNode>().SelectMany(p => p.Children).Count() > 0)
            return;

        // The guard counts metric leaves two levels down. With one context holding two counters it
        // finds 2, so later calls return early; a tree built from contexts with no metrics counts
        // 0 and is rebuilt on the next parameter set. Children are deferred queries over the
        // Metrics list instance, so they are re-evaluated whenever they are enumerated, and a null
        // Metrics makes Where throw.
        TreeNodes = new()
        {
            new TreeNode
            {
                Name = "Counters",
                Children = Metrics.Where(p => p.Counters.Any())
                    .OrderBy(p => p.Name)
                    .Select(p => new TreeNode
                    {
                        Name = p.Name,
                        Children = p.Counters.OrderBy(a => a.Name)
                    })
            },
            new TreeNode
            {
                Name = "Gauges",
                Children = Metrics.Where(p => p.Gauges.Any())
                    .OrderBy(p => p.Name)
                    .Select(p => new TreeNode
                    {
                        Name = p.Name,
                        Children = p.Gauges.OrderBy(a => a.Name)
                    })
            },
            new TreeNode
            {
                Name = "Histograms",
                Children = Metrics.Where(p => p.Histograms.Any())
                    .OrderBy(p => p.Name)
                    .Select(p => new TreeNode
                    {
                        Name = p.Name,
                        Children = p.Histograms.OrderBy(a => a.Name)
                    })
            },
            new TreeNode
            {
                Name = "Meters",
                Children = Metrics.Where(p => p.Meters.Any())
                    .OrderBy(p => p.Name)
                    .Select(p => new TreeNode
                    {
                        Name = p.Name,
                        Children = p.Meters.OrderBy(a => a.Name)
                    })
            },
            new TreeNode
            {
                Name = "Timers",
                Children = Metrics.Where(p => p.Timers.Any())
                    .OrderBy(p => p.Name)
                    .Select(p => new TreeNode
                    {
                        Name = p.Name,
                        Children = p.Timers.OrderBy(a => a.Name)
                    })
            },
        };
    }

    /// <summary>
    /// Serves as both category node and context node: a category's Children are context nodes, and
    /// a context's Children are its metric items sorted by name.
    /// </summary>
    private class TreeNode
    {
        public string Name { get; set; }
        public IEnumerable<object> Children { get; set; }
    }
}
