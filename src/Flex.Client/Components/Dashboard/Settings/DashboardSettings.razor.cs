/*
 * Blazor settings page built by hand in BuildRenderTree: a stepper group whose single step, shown
 * only when an EventsTimeframe widget is present, holds a form for that widget's settings,
 * followed by a Save button. OnParametersSet picks the first EventsTimeframe out of the cascaded
 * Widgets. The form fields read and write that widget's Settings object directly through lambdas,
 * so edits change the live widget before anything is saved. Save posts the whole Settings object
 * to an endpoint path built from the widget's Name, between LoadState's loading-started and
 * loading-finished calls.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Shared;
using Flex.Shared.DataObjects;
using Flurl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Color = BlazorStrap.Color;
using Flex.Client.Components.Shared;

namespace Flex.Client.Components.Dashboard.Settings
{
    [Authorize]
    public class DashboardSettings : LoadableComponent
    {
        /// <summary>
        /// Null when no EventsTimeframe is among the cascaded widgets. Rendering and Save both
        /// check this before touching Settings.
        /// </summary>
        private EventsTimeframe EventsTimeframe;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals for each call site, which lets Blazor's diff
            // match frames across renders. Gaps such as 4 to 6 or 14 to 72 only keep them
            // increasing and need not be consecutive.
            builder.OpenComponent<BSStepperGroup>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(stepperGroup =>
            {
                stepperGroup.OpenComponent<BSStepperList>(2);
                stepperGroup.AddAttribute(3, "ChildContent", (RenderFragment)(stepperList =>
                {
                    // Without the widget, only the trailing stepper line is rendered.
                    if (EventsTimeframe != null)
                    {
                        stepperList.OpenComponent<BSStepperLine>(4);
                        stepperList.CloseComponent();
                        stepperList.OpenComponent<BSStepper>(6);
                        stepperList.AddAttribute(7, "ChildContent", (RenderFragment)(stepper =>
                        {
                            stepper.OpenComponent<BSStepperLabel>(8);
                            stepper.AddAttribute(9, "Icon", (RenderFragment)(icon =>
                                icon.AddMarkupContent(10, "<span class=\"bs-stepper-circle\"><span class=\"fas fa-cog\" aria-hidden=\"true\"></span></span>")));
                            stepper.AddAttribute(11, "ChildContent", (RenderFragment)(label =>
                                label.AddMarkupContent(12, "Events Timeframe")));
                            stepper.CloseComponent();
                            stepper.OpenComponent<BSStepperContent>(14);
                            stepper.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<BSCard>(16);
                                content.AddAttribute(17, "Class", "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow");
                                // Uses the method as a RenderFragment, so the form is built in
                                // BuildSettingsForm with its own sequence range, 19 to 71.
                                content.AddAttribute(18, "ChildContent", (RenderFragment)BuildSettingsForm);
                                content.CloseComponent();
                            }));
                            stepper.CloseComponent();
                        }));
                        stepperList.CloseComponent();
                    }

                    stepperList.OpenComponent<BSStepperLine>(72);
                    stepperList.CloseComponent();
                }));
                stepperGroup.CloseComponent();

                // Cascades true under the name EditMode around the selected step content, so
                // components rendered there can receive it as a named cascading parameter.
                stepperGroup.OpenComponent<CascadingValue<bool>>(74);
                stepperGroup.AddAttribute(75, "Value", true);
                stepperGroup.AddAttribute(76, "Name", "EditMode");
                stepperGroup.AddAttribute(77, "ChildContent", (RenderFragment)(selected =>
                {
                    selected.OpenComponent<BSStepperSelectedContent>(78);
                    selected.CloseComponent();
                }));
                stepperGroup.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "d-flex flex-column align-items-end mr-5");
            builder.OpenComponent<BSButton>(82);
            builder.AddAttribute(83, "Color", Color.Secondary);
            builder.AddAttribute(84, "Class", "p-2");
            // Save returns a Task. The EventCallback awaits it and rerenders this component
            // afterward.
            builder.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(button => button.AddContent(87, "Save Changes")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildSettingsForm(RenderTreeBuilder builder)
        {
            // Each helper call receives a base sequence and uses base to base+6, so the bases are
            // spaced 8 apart. For example, the spin item at 21 uses 21 to 27 and the next starts
            // at 29.
            builder.OpenComponent<DxFormLayout>(19);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(layout =>
            {
                AddSpinEditItem(layout, 21, "Hours to display",
                    () => EventsTimeframe.Settings.Hours,
                    value => EventsTimeframe.Settings.Hours = value,
                    () => EventsTimeframe.Settings.Hours);
                AddSpinEditItem(layout, 29, "Minute intervals",
                    () => EventsTimeframe.Settings.Interval,
                    value => EventsTimeframe.Settings.Interval = value,
                    () => EventsTimeframe.Settings.Interval);

                layout.OpenComponent<DxFormLayoutGroup>(37);
                layout.AddAttribute(38, "Caption", "Series");
                layout.AddAttribute(39, "Decoration", FormLayoutGroupDecoration.Card);
                layout.AddAttribute(40, "ChildContent", (RenderFragment)(group =>
                {
                    AddToggleItem(group, 41, "Total", () => EventsTimeframe.Settings.Total, value => EventsTimeframe.Settings.Total = value);
                    AddToggleItem(group, 49, "Granted", () => EventsTimeframe.Settings.Granted, value => EventsTimeframe.Settings.Granted = value);
                    AddToggleItem(group, 57, "Denied", () => EventsTimeframe.Settings.Denied, value => EventsTimeframe.Settings.Denied = value);
                    AddToggleItem(group, 65, "Alarms", () => EventsTimeframe.Settings.Alarms, value => EventsTimeframe.Settings.Alarms = value);
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a DevExpress spin editor in a form layout item. The getter is read whenever the
        /// template renders, edits flow back through setValue, and valueExpression is passed along
        /// as ValueExpression with the Value/ValueChanged pair.
        /// </summary>
        private void AddSpinEditItem(RenderTreeBuilder builder, int sequence, string caption, Func<int> getValue, Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenComponent<DxFormLayoutItem>(sequence);
            builder.AddAttribute(sequence + 1, "Caption", caption);
            // The template ignores its context argument. Only the captured lambdas supply data.
            builder.AddAttribute(sequence + 2, "Template", (RenderFragment<object>)(context => template =>
            {
                template.OpenComponent<DxSpinEdit<int>>(sequence + 3);
                template.AddAttribute(sequence + 4, "Value", getValue());
                // Binding the setter to this component means each change also triggers a rerender
                // of this page.
                template.AddAttribute(sequence + 5, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
                template.AddAttribute(sequence + 6, "ValueExpression", valueExpression);
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void AddToggleItem(RenderTreeBuilder builder, int sequence, string caption, Func<bool> getValue, Action<bool> setValue)
        {
            builder.OpenComponent<DxFormLayoutItem>(sequence);
            builder.AddAttribute(sequence + 1, "Caption", caption);
            // ColSpanMd 4 gives each toggle a third of a 12-column row at medium width, so three
            // toggles fit on a row and the fourth wraps to the next.
            builder.AddAttribute(sequence + 2, "ColSpanMd", 4);
            builder.AddAttribute(sequence + 3, "Template", (RenderFragment<object>)(context => template =>
            {
                template.OpenComponent<Toggle<bool>>(sequence + 4);
                template.AddAttribute(sequence + 5, "Value", getValue());
                // The setter is passed as a plain Action<bool>, not built through
                // EventCallback.Factory as the spin editor's is.
                template.AddAttribute(sequence + 6, "ValueChanged", setValue);
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Supplied by an ancestor as a cascading value matched by type.
        /// </summary>
        [CascadingParameter] private IDashboardWidget[] Widgets { get; set; }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Re-read on every parameter update, so a newly cascaded widget array replaces the
            // instance being edited. Only the first EventsTimeframe can be edited.
            EventsTimeframe = Widgets.OfType<EventsTimeframe>().FirstOrDefault();
        }

        private async Task Save()
        {
            // Does nothing when there is no widget to save.
            if (EventsTimeframe == null)
                return;

            LoadState.LoadingStarted();

            // The widget's Name becomes the last path segment, so a widget named Events posts to
            // UI/Dashboard/Events, carrying the current Settings values.
            await HttpClient.PostJSendAsync("UI/Dashboard/" + EventsTimeframe.Name, EventsTimeframe.Settings);
           
            LoadState.LoadingFinished();
        }

        /// <summary>
        /// Provided by dependency injection and used only by Save.
        /// </summary>
        [Inject] private HttpClient HttpClient { get; set; }
    }
}
