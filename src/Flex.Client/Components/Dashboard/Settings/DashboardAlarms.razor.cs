/*
 * Renders a two-step settings panel that edits the first RecentAlarms widget found among the
 * cascaded dashboard widgets and posts its settings back to the server. OnParametersSet picks that
 * widget. In the first step the user picks a node in the hardware tree, which TreeSelectionChanged
 * stores, and then adds it to or removes it from widget.Settings.Hardware through a toggle or a
 * trash button on each entry. The second step binds widget.Settings.Count to a spin editor. Every
 * edit changes widget.Settings in place, and nothing is sent until Save posts the whole settings
 * object. When no RecentAlarms widget is present, the selection card and the options card are
 * hidden, the filter list shows only its empty message, and Save returns at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BlazorStrap;
using Flex.Client.Components.Framework;
using Flex.Client.Components.Shared;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Hardware;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System.Net.Http;

namespace Flex.Client.Components.Dashboard.Settings;

[Authorize]
public class DashboardAlarms : LoadableComponent
{
	/// <summary>
	/// Panel width paired with open: Slide sets it to 9 while the tree panel is shown and to 12
	/// once the panel is collapsed.
	/// </summary>
	private int cols = 9;
	/// <summary>
	/// Whether the hardware tree panel is visible. The tree panel and the reopen image read it with
	/// opposite classes, so exactly one of them is shown at a time.
	/// </summary>
	private bool open = true;
	/// <summary>
	/// The settings edited here live on this widget, which OnParametersSet chooses. It is null when
	/// the cascaded widgets hold no RecentAlarms, and every render branch that touches it, as well
	/// as Save, checks for that first.
	/// </summary>
	private RecentAlarms widget;
	/// <summary>
	/// Supplied by an ancestor. OnParametersSet enumerates it each time parameters are set, and
	/// that runs before the first render, so it has to be cascaded before this component is shown.
	/// </summary>
	[CascadingParameter] private IDashboardWidget[] Widgets { get; set; }
	[Inject] private ILogger<DashboardAlarms> Logger { get; set; }
	/// <summary>
	/// Used only by Save. The request path is relative, so where it goes depends on the base
	/// address this client is configured with.
	/// </summary>
	[Inject] private HttpClient HttpClient { get; set; }

	/// <summary>
	/// Last node raised by the tree. It is kept across renders and across Save, and it can be any
	/// node, including one without a UniqueKey.
	/// </summary>
	private HardwareTreeItem selectedItem;

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
__builder.OpenComponent<BSStepperGroup>(0);
__builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
__builder2.OpenComponent<BSStepperList>(2);
__builder2.AddAttribute(3, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.OpenComponent<BSStepperLine>(4);
__builder3.CloseComponent();
__builder3.AddMarkupContent(5, "\r\n        ");
__builder3.OpenComponent<BSStepper>(6);
__builder3.AddAttribute(7, "ChildContent", (RenderFragment)((__builder4) => {
__builder4.OpenComponent<BSStepperLabel>(8);
__builder4.AddAttribute(9, "Icon", (RenderFragment)((__builder5) => {
__builder5.AddMarkupContent(10, "<span class=\"bs-stepper-circle\"><span class=\"fas fa-filter\" aria-hidden=\"true\"></span></span>");
}
));
__builder4.AddAttribute(11, "ChildContent", (RenderFragment)((__builder5) => {
__builder5.AddMarkupContent(12, "\r\n                    Hardware Filtering\r\n                ");
}
));
__builder4.CloseComponent();
__builder4.AddMarkupContent(13, "\r\n            ");
__builder4.OpenComponent<BSStepperContent>(14);
__builder4.AddAttribute(15, "ChildContent", (RenderFragment)((__builder5) => {
__builder5.OpenElement(16, "div");
__builder5.AddAttribute(17, "class", "hardware-layout d-flex w-100 ml-0 mr-0");
__builder5.OpenElement(18, "div");
__builder5.AddAttribute(19, "class", "flex-shrink-1 pr-3 pt-5 position-relative " + (open ? "d-block" : "d-none"));
__builder5.AddMarkupContent(20, "<h2 class=\"blue-dot ml-2\">Hardware</h2>\r\n\r\n                        ");
__builder5.OpenComponent<Flex.Client.Components.Hardware.Tree>(21);
// Passing this as the receiver makes the component re-render after TreeSelectionChanged. That
// re-render is what brings up the selected-hardware card without an explicit StateHasChanged.
__builder5.AddAttribute(22, "SelectionChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Flex.Client.DataObjects.Hardware.HardwareTreeItem>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Flex.Client.DataObjects.Hardware.HardwareTreeItem>(this, TreeSelectionChanged)));
// An empty template, so nothing extra is drawn after each tree node.
__builder5.AddAttribute(23, "AppendTemplate", (RenderFragment<Flex.Client.Components.Hardware.TreeNodeRenderInfo>)((context) => (__builder6) => {
}
));
__builder5.CloseComponent();
__builder5.AddMarkupContent(24, "\r\n\r\n                        ");
__builder5.OpenElement(25, "div");
__builder5.AddAttribute(26, "class", "position-absolute collapse-close");
__builder5.OpenElement(27, "img");
__builder5.AddAttribute(28, "src", "assets/icons/panel-slide-close.svg");
// This close image and the rotated image in the content pane both call Slide, so each one flips
// the panel to the other state.
__builder5.AddAttribute(29, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Slide));
__builder5.CloseElement();
__builder5.CloseElement();
__builder5.CloseElement();
__builder5.AddMarkupContent(30, "\r\n\r\n\r\n                    ");
__builder5.OpenElement(31, "div");
__builder5.AddAttribute(32, "class", "w-100 px-4 py-4 over-hidden");
__builder5.OpenElement(33, "div");
__builder5.AddAttribute(34, "class", "position-absolute collapse-open " + (open ? "d-none" : "d-block"));
__builder5.OpenElement(35, "img");
__builder5.AddAttribute(36, "src", "assets/icons/panel-slide-close.svg");
__builder5.AddAttribute(37, "Class", "full-rotate");
__builder5.AddAttribute(38, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Slide));
__builder5.CloseElement();
__builder5.CloseElement();
__builder5.AddMarkupContent(39, "\r\n\r\n                        ");
__builder5.OpenComponent<Flex.Client.Components.Shared.PageHeader>(40);
__builder5.AddAttribute(41, "Title", "Hardware Filtering");
__builder5.AddAttribute(42, "Subtitle", "Select which hardware to display in the alarms dashboard widget");
__builder5.AddAttribute(43, "ChildContent", (RenderFragment)((__builder6) => {
                             // The selected-hardware card is drawn only after the tree has raised
                             // a selection and that item has a UniqueKey, and only when a widget
                             // was found. Keyless nodes can be clicked but can never be added.
                             if (selectedItem != null && widget != null)
                            {
                                if (selectedItem.UniqueKey.HasValue)
                                {
__builder6.OpenComponent<BSCard>(44);
__builder6.AddAttribute(45, "Class", "bg-blue-4 shadow-sm");
__builder6.AddAttribute(46, "ChildContent", (RenderFragment)((__builder7) => {
__builder7.OpenComponent<BSCard>(47);
__builder7.AddAttribute(48, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Header));
__builder7.AddAttribute(49, "ChildContent", (RenderFragment)((__builder8) => {
__builder8.OpenComponent<BSCard>(50);
__builder8.AddAttribute(51, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Title));
__builder8.AddAttribute(52, "ChildContent", (RenderFragment)((__builder9) => {
                                        __builder9.AddContent(53, "Selected Hardware");
}
));
__builder8.CloseComponent();
__builder8.AddMarkupContent(54, "\r\n                                        ");
__builder8.OpenComponent<BSCard>(55);
__builder8.AddAttribute(56, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Body));
__builder8.AddAttribute(57, "ChildContent", (RenderFragment)((__builder9) => {
// Shows the object the tree raised, which is not necessarily the same instance as a stored entry
// with the same key.
__builder9.OpenComponent<Flex.Client.Components.Hardware.TreeItem>(58);
__builder9.AddAttribute(59, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Flex.Client.DataObjects.Hardware.HardwareTreeItem>(selectedItem));
__builder9.CloseComponent();
}
));
__builder8.CloseComponent();
__builder8.AddMarkupContent(60, "\r\n                                        ");
__builder8.OpenComponent<BSCard>(61);
__builder8.AddAttribute(62, "CardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.CardType>(BlazorStrap.CardType.Footer));
__builder8.AddAttribute(63, "Class", "bg-blue-4");
__builder8.AddAttribute(64, "ChildContent", (RenderFragment)((__builder9) => {
__builder9.OpenComponent<Toggle<bool>>(65);
__builder9.AddAttribute(66, "Class", "w-100");
__builder9.AddAttribute(67, "OnText", "Remove");
__builder9.AddAttribute(68, "OffText", "Add");
// The toggle starts in its "Remove" state only when the list holds an entry with the selected
// item's UniqueKey. Otherwise it offers "Add".
__builder9.AddAttribute(69, "Value", widget.Settings.Hardware.Any(p => p.UniqueKey == selectedItem.UniqueKey));
// Switching on adds the selected item and switching off removes the entry with its key.
// ToggleChanged relies on this card existing only when widget is set and the item has a key.
__builder9.AddAttribute(70, "ValueChanged", (Action<bool>)ToggleChanged);
__builder9.CloseComponent();
}
));
__builder8.CloseComponent();
}
));
__builder7.CloseComponent();
}
));
__builder6.CloseComponent();
                                }
                            }
}
));
__builder5.CloseComponent();
__builder5.AddMarkupContent(71, "\r\n\r\n                        ");
__builder5.OpenElement(72, "div");
__builder5.AddAttribute(73, "class", "card border border-tertiary bg-light flex-fill shadow-sm");
__builder5.OpenComponent<BSRow>(74);
__builder5.AddAttribute(75, "Class", "px-2 py-2");
__builder5.AddAttribute(76, "ChildContent", (RenderFragment)((__builder6) => {
                             // An empty Hardware list means no filter, so the list falls back to a
                             // message. The same message appears when no widget was found.
                             if (widget != null && widget.Settings.Hardware.Any())
                            {
                                foreach (var item in widget.Settings.Hardware)
                                {
__builder6.OpenComponent<BSCol>(77);
__builder6.AddAttribute(78, "MD", "auto");
__builder6.AddAttribute(79, "Class", "pr-0");
__builder6.AddAttribute(80, "ChildContent", (RenderFragment)((__builder7) => {
__builder7.OpenComponent<Flex.Client.Components.Shared.Card>(81);
__builder7.AddAttribute(82, "Class", "hoverable border-secondary");
__builder7.AddAttribute(83, "ChildContent", (RenderFragment)((__builder8) => {
__builder8.OpenComponent<BSRow>(84);
__builder8.AddAttribute(85, "ChildContent", (RenderFragment)((__builder9) => {
__builder9.OpenComponent<BSCol>(86);
__builder9.AddAttribute(87, "Class", "d-flex justify-content-end");
__builder9.AddAttribute(88, "ChildContent", (RenderFragment)((__builder10) => {
__builder10.OpenComponent<BSButton>(89);
__builder10.AddAttribute(90, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.Color>(BlazorStrap.Color.Link));
__builder10.AddAttribute(91, "Class", "ml-2");
// Each button captures its own item, since foreach declares a fresh variable per iteration. The
// entry object itself is passed to Remove, unlike ToggleChanged, which looks entries up by
// UniqueKey. The callback's receiver re-renders this component afterwards, so the card disappears
// at once.
__builder10.AddAttribute(92, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => widget.Settings.Hardware.Remove(item))));
__builder10.AddAttribute(93, "ChildContent", (RenderFragment)((__builder11) => {
__builder11.AddMarkupContent(94, "<i class=\"fad fa-trash-alt text-danger\"></i>");
}
));
__builder10.CloseComponent();
}
));
__builder9.CloseComponent();
}
));
__builder8.CloseComponent();
__builder8.AddMarkupContent(95, "\r\n                                                ");
__builder8.OpenComponent<BSRow>(96);
__builder8.AddAttribute(97, "Class", "px-3");
__builder8.AddAttribute(98, "ChildContent", (RenderFragment)((__builder9) => {
// Each stored entry is drawn with the same TreeItem view that the selected-hardware card uses.
__builder9.OpenComponent<Flex.Client.Components.Hardware.TreeItem>(99);
__builder9.AddAttribute(100, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Flex.Client.DataObjects.Hardware.HardwareTreeItem>(item));
__builder9.CloseComponent();
}
));
__builder8.CloseComponent();
}
));
__builder7.CloseComponent();
}
));
__builder6.CloseComponent();
                                }
                            }
                            else
                            {
__builder6.AddMarkupContent(101, "<h2 class=\"d-flex justify-content-center w-100 my-2 py-2\">No filtering will be applied</h2>");
                            }
}
));
__builder5.CloseComponent();
__builder5.CloseElement();
__builder5.CloseElement();
__builder5.CloseElement();
}
));
__builder4.CloseComponent();
}
));
__builder3.CloseComponent();
__builder3.AddMarkupContent(102, "\r\n        ");
__builder3.OpenComponent<BSStepperLine>(103);
__builder3.CloseComponent();
__builder3.AddMarkupContent(104, "\r\n        ");
__builder3.OpenComponent<BSStepper>(105);
__builder3.AddAttribute(106, "ChildContent", (RenderFragment)((__builder4) => {
__builder4.OpenComponent<BSStepperLabel>(107);
__builder4.AddAttribute(108, "Icon", (RenderFragment)((__builder5) => {
__builder5.AddMarkupContent(109, "<span class=\"bs-stepper-circle\"><span class=\"fas fa-cog\" aria-hidden=\"true\"></span></span>");
}
));
__builder4.AddAttribute(110, "ChildContent", (RenderFragment)((__builder5) => {
__builder5.AddMarkupContent(111, "\r\n                    Additional Options\r\n                ");
}
));
__builder4.CloseComponent();
__builder4.AddMarkupContent(112, "\r\n            ");
__builder4.OpenComponent<BSStepperContent>(113);
__builder4.AddAttribute(114, "ChildContent", (RenderFragment)((__builder5) => {
                 // The options step shows nothing until a RecentAlarms widget is found, since it
                 // binds straight to that widget's settings.
                 if (widget != null)
                {
__builder5.OpenComponent<BSCard>(115);
__builder5.AddAttribute(116, "Class", "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow");
__builder5.AddAttribute(117, "ChildContent", (RenderFragment)((__builder6) => {
__builder6.OpenComponent<DevExpress.Blazor.DxFormLayout>(118);
__builder6.AddAttribute(119, "ChildContent", (RenderFragment)((__builder7) => {
__builder7.OpenComponent<DevExpress.Blazor.DxFormLayoutItem>(120);
__builder7.AddAttribute(121, "Caption", "Alarms to display");
__builder7.AddAttribute(122, "Template", (RenderFragment<System.Object>)((context) => (__builder8) => {
__builder8.OpenComponent<DevExpress.Blazor.DxSpinEdit<int>>(123);
// Two-way binding: each change writes the new number into widget.Settings.Count right away, and
// the expression lets the editor identify the bound field. No range is applied here, so whatever
// the spin editor accepts is what Save sends.
__builder8.AddAttribute(124, "Value", widget.Settings.Count);
__builder8.AddAttribute(125, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => widget.Settings.Count = __value, widget.Settings.Count)));
__builder8.AddAttribute(126, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => widget.Settings.Count));
__builder8.CloseComponent();
}
));
__builder7.CloseComponent();
}
));
__builder6.CloseComponent();
}
));
__builder5.CloseComponent();
                }
}
));
__builder4.CloseComponent();
}
));
__builder3.CloseComponent();
__builder3.AddMarkupContent(127, "\r\n        ");
__builder3.OpenComponent<BSStepperLine>(128);
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
__builder2.AddMarkupContent(129, "\r\n    ");
// Descendants that take a cascading bool named EditMode receive true inside the selected step's
// content.
__builder2.OpenComponent<CascadingValue<bool>>(130);
__builder2.AddAttribute(131, "Value", true);
__builder2.AddAttribute(132, "Name", "EditMode");
__builder2.AddAttribute(133, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.OpenComponent<BSStepperSelectedContent>(134);
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
}
));
__builder.CloseComponent();
__builder.AddMarkupContent(135, "\r\n\r\n");
__builder.OpenElement(136, "div");
__builder.AddAttribute(137, "class", "d-flex flex-column align-items-end mr-5");
__builder.OpenComponent<BSButton>(138);
__builder.AddAttribute(139, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BlazorStrap.Color>(BlazorStrap.Color.Primary));
__builder.AddAttribute(140, "Class", "p-2");
// Nothing entered above reaches the server until this button runs Save.
__builder.AddAttribute(141, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Save)));
__builder.AddAttribute(142, "ChildContent", (RenderFragment)((__builder2) => {
__builder2.AddContent(143, "Save Changes");
}
));
__builder.CloseComponent();
__builder.CloseElement();
    }

	/// <summary>
	/// Only records the node. The re-render triggered by the tree's EventCallback is what shows or
	/// hides the selected-hardware card.
	/// </summary>
	private void TreeSelectionChanged(HardwareTreeItem args)
	{
		selectedItem = args;
	}

	/// <summary>
	/// Keeps at most one entry per UniqueKey. For example, with entries keyed 3 and 7 and the
	/// selected item keyed 7, switching on finds a match, so All is false and nothing is added.
	/// With the item keyed 5, All is true and the tree's instance is appended.
	/// </summary>
	private void ToggleChanged(bool isChecked)
	{
		if (isChecked)
		{
			if (widget.Settings.Hardware.All(p => p.UniqueKey != selectedItem.UniqueKey))
			{
				widget.Settings.Hardware.Add(selectedItem);
			}
		}
		else
		{
			// Removal goes by UniqueKey like the add path above, since the tree's item is another
			// instance than the saved entry.
			widget.Settings.Hardware.Remove(widget.Settings.Hardware.FirstOrDefault(p => p.UniqueKey == selectedItem.UniqueKey));
		}
	}

	/// <summary>
	/// Flips the panel and re-renders, so the d-block and d-none classes on the tree panel and on
	/// the reopen image swap.
	/// </summary>
	private void Slide()
	{
		open = !open;
		cols = open ? 9 : 12;
		StateHasChanged();
	}
	/// <summary>
	/// Runs on every parameter update, so widget is picked again whenever the cascaded array
	/// changes. Only the first RecentAlarms in it is edited, and any others are ignored.
	/// </summary>
	protected override void OnParametersSet()
	{
		base.OnParametersSet();
		widget = Widgets.OfType<RecentAlarms>().FirstOrDefault();
	}

	/// <summary>
	/// Posts the settings to a path built from the widget's name, relative to the HttpClient's base
	/// address. A widget named Alarms would go to UI/Dashboard/Alarms. Errors from the request are
	/// not caught here and pass on to the caller after the finally block runs.
	/// </summary>
	private async Task Save()
	{
		// Without a widget there is nothing to send, so the loading indicator is never started.
		if (widget == null)
		{
			return;
		}
		// The loading indicator starts before the request and is cleared once the post ends,
		// also when it throws.
		LoadState.LoadingStarted();
		try
		{
			await HttpClient.PostJSendAsync($"UI/Dashboard/{widget.Name}", widget.Settings);
		}
		finally
		{
			LoadState.LoadingFinished();
		}
	}
}
