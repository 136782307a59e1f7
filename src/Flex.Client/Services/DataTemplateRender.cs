/*
 * Builds Blazor RenderFragments from the components registered through DataTemplateAttribute,
 * matched by name and category. Each method returns a delegate, so the lookup runs when the
 * fragment is rendered, not when the method is called. Render emits every match. RenderWidgets
 * also wires the parent container and hardware status, then refreshes the layout.
 * RenderCardColumns arranges the matches into div groups chosen by their Order value.
 */
using Microsoft.AspNetCore.Components.Rendering;
using System.Reflection;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Templates;
using Flex.Client.DataObjects.Hardware;

namespace Flex.Client.Services;

public class DataTemplateRender : IDataTemplateRender
{
    public RenderFragment Render<T>(T value, string? name = null, string? category = null)
    {
        return builder =>
        {
            // Looked up again on every render; a null result renders nothing.
            IEnumerable<DataTemplateAttribute>? matching = DataTemplateAttribute.Find(name, category);
            if (matching == null)
            {
                return;
            }

            foreach (DataTemplateAttribute attribute in matching)
            {
                // Sequence numbers repeat on each pass because every iteration emits the same
                // component shape.
                builder.OpenComponent(0, attribute.Component);
                // Only ITemplate components receive the value as DataContext; other components get
                // no parameter from it.
                if (typeof(ITemplate).IsAssignableFrom(attribute.Component))
                {
                    builder.AddAttribute(1, nameof(ITemplate.DataContext), value);
                }

                builder.CloseComponent();
            }
        };
    }

    public RenderFragment RenderWidgets<T>(WidgetContainer parent, T? value, string? name = null, string? category = null)
    {
        return builder =>
        {
            IEnumerable<DataTemplateAttribute>? matching = DataTemplateAttribute.Find(name, category);
            if (matching == null)
            {
                return;
            }

            foreach (DataTemplateAttribute attribute in matching)
            {
                builder.OpenComponent(0, attribute.Component);
                if (typeof(ITemplate).IsAssignableFrom(attribute.Component))
                {
                    builder.AddAttribute(1, nameof(ITemplate.DataContext), value);
                }

                // IsSubclassOf is true only for types derived from WidgetItem, not for WidgetItem
                // itself, and only those get Parent.
                if (attribute.Component.IsSubclassOf(typeof(WidgetItem)))
                {
                    builder.AddAttribute(2, "Parent", parent);
                }

                if (typeof(IHardwareStatus).IsAssignableFrom(attribute.Component))
                {
                    // A status is attached only when the value is a HardwareTreeItem whose Index
                    // has an entry in the hub's Statuses; otherwise the parameter is left unset.
                    if (value is HardwareTreeItem item && parent.SystemHub.Statuses.TryGetValue(item.Index, out Status? status))
                    {
                        builder.AddAttribute(3, nameof(IHardwareStatus.HardwareStatus), status);
                    }
                }

                builder.CloseComponent();
            }

            // Runs after all the widget components have been added to the builder.
            parent.MuuriRefreshLayout();
        };
    }

    /// <summary>
    /// Each inner array lists the Order values shown together in one div. For example, groups {1,2}
    /// and {3} give a card-columns-2 div holding Orders 1 and 2, then a card-columns-1 div holding
    /// Order 3; matches with any other Order go into a trailing card-columns div.
    /// </summary>
    public RenderFragment RenderCardColumns<T>(T value, string? name = null, string? category = null, params int[][] groups)
    {
        return builder =>
        {
            IEnumerable<DataTemplateAttribute>? matching = DataTemplateAttribute.Find(name, category);
            if (matching == null)
            {
                return;
            }

            foreach (int[] group in groups)
            {
                builder.OpenElement(0, "div");

                // The CSS class follows the group size: one gives card-columns-1, two gives
                // card-columns-2, and any other size, including zero, gives card-columns.
                if (group.Length == 1)
                {
                    builder.AddAttribute(1, "class", "card-columns-1 pb-4");
                }
                else if (group.Length == 2)
                {
                    builder.AddAttribute(1, "class", "card-columns-2 pb-4");
                }
                else
                {
                    builder.AddAttribute(1, "class", "card-columns pb-4");
                }

                foreach (int index in group)
                {
                    // Takes only the first match with this Order; an index with no match adds
                    // nothing to the div.
                    DataTemplateAttribute? attribute = matching.FirstOrDefault(p=>p.Order == index);
                    if (attribute != null)
                    {
                        builder.OpenComponent(0, attribute.Component);
                        if (typeof(ITemplate).IsAssignableFrom(attribute.Component))
                        {
                            builder.AddAttribute(1, nameof(ITemplate.DataContext), value);
                        }

                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
            }

            // Both sequences are lazy, so Contains walks the flattened groups again for each
            // attribute checked.
            IEnumerable<int>? groupedOrders = groups.SelectMany(g => g);
            IEnumerable<DataTemplateAttribute>? ungrouped = matching.Where(p => !groupedOrders.Contains(p.Order));
            // The trailing div is emitted only when some match's Order appears in no group.
            if (ungrouped.Any())
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "card-columns pb-4");

                foreach (DataTemplateAttribute attribute in ungrouped)
                {
                    builder.OpenComponent(0, attribute.Component);
                    if (typeof(ITemplate).IsAssignableFrom(attribute.Component))
                    {
                        builder.AddAttribute(1, nameof(ITemplate.DataContext), value);
                    }

                    builder.CloseComponent();
                }

                builder.CloseElement();
            }
        };
    }
}
