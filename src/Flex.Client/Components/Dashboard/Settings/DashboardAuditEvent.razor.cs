/*
 * Edits the settings of the audit-event dashboard widget and saves them to the server. On each
 * parameter update it takes the first AuditEvent from the cascaded widget array. The render tree
 * shows a stepper whose single step holds a spin edit bound directly to that widget's
 * DefaultCount, so edits change the widget object in place. The Save button posts those settings
 * to a path built from the widget's Name and wraps the request in the inherited load state.
 */
using BlazorStrap;

using DevExpress.Blazor;

using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Widgets;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Dashboard.Settings;

[Authorize]
public class DashboardAuditEvent : LoadableComponent
{
    [Inject] private HttpClient HttpClient { get; set; }
    /// <summary>
    /// Supplied by an ancestor's cascading value; OnParametersSet calls OfType on it without a null
    /// check, so a missing cascade throws there.
    /// </summary>
    [CascadingParameter] private IDashboardWidget[] Widgets { get; set; }

    /// <summary>
    /// Null when no AuditEvent is among Widgets; rendering then shows only the closing stepper
    /// line, and Save returns without posting.
    /// </summary>
    private AuditEvent? AuditEvent;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSStepperGroup>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(group =>
        {
            group.OpenComponent<BSStepperList>(2);
            group.AddAttribute(3, "ChildContent", (RenderFragment)BuildStepperList);
            group.CloseComponent();

            // Cascades true under the name EditMode to whatever the selected stepper content
            // renders.
            group.OpenComponent<CascadingValue<bool>>(30);
            group.AddAttribute(31, "Value", (object)true);
            group.AddAttribute(32, "Name", "EditMode");
            group.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BSStepperSelectedContent>(34);
                content.CloseComponent();
            }));
            group.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "d-flex flex-column align-items-end mr-5");
        builder.OpenComponent<BSButton>(38);
        builder.AddAttribute(39, "Color", Color.Secondary);
        builder.AddAttribute(40, "Class", "p-2");
        // Save is async, so the callback awaits it and the component re-renders after the post
        // completes.
        builder.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddContent(43, "Save Changes")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildStepperList(RenderTreeBuilder list)
    {
        // Every lambda below dereferences AuditEvent, so this check keeps them from rendering or
        // running when no widget was found.
        if (AuditEvent != null)
        {
            list.OpenComponent<BSStepperLine>(4);
            list.CloseComponent();

            list.OpenComponent<BSStepper>(6);
            list.AddAttribute(7, "ChildContent", (RenderFragment)(stepper =>
            {
                stepper.OpenComponent<BSStepperLabel>(8);
                stepper.AddAttribute(9, "Icon", (RenderFragment)(icon =>
                    icon.AddMarkupContent(10, "<span class=\"bs-stepper-circle\"><span class=\"fas fa-cog\" aria-hidden=\"true\"></span></span>")));
                stepper.AddAttribute(11, "ChildContent", (RenderFragment)(label =>
                    label.AddMarkupContent(12, "Audit Event")));
                stepper.CloseComponent();

                stepper.OpenComponent<BSStepperContent>(14);
                stepper.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<BSCard>(16);
                    content.AddAttribute(17, "Class", "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow");
                    content.AddAttribute(18, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<DxFormLayout>(19);
                        card.AddAttribute(20, "ChildContent", (RenderFragment)(layout =>
                        {
                            layout.OpenComponent<DxFormLayoutItem>(21);
                            layout.AddAttribute(22, "Caption", "Default Count");
                            layout.AddAttribute(23, "Template", (RenderFragment<object>)(context => item =>
                            {
                                item.OpenComponent<DxSpinEdit<int>>(24);
                                // Value, ValueChanged and ValueExpression together are the
                                // expanded form of a two-way binding; ValueChanged writes straight
                                // into the widget's Settings, so Save sends the edited number
                                // without any copy step.
                                item.AddAttribute(25, "Value", AuditEvent.Settings.DefaultCount);
                                item.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<int>(this, value => AuditEvent.Settings.DefaultCount = value));
                                item.AddAttribute(27, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => AuditEvent.Settings.DefaultCount));
                                item.CloseComponent();
                            }));
                            layout.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                stepper.CloseComponent();
            }));
            list.CloseComponent();
        }

        // Rendered whether or not a widget exists, so the list never comes out empty.
        list.OpenComponent<BSStepperLine>(28);
        list.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs on every parameter update; if Widgets is replaced by a new array, AuditEvent
        // switches to the new object and unsaved edits remain only on the old one.
        AuditEvent = Widgets.OfType<AuditEvent>().FirstOrDefault();
    }
    private async Task Save()
    {
        if (AuditEvent == null)
        {
            return;
        }
        // The finally block pairs this call with LoadingFinished, so the load state is reset even
        // when the post throws.
        LoadState.LoadingStarted();
        try
        {
            // The Name is appended as-is, so a widget named Foo posts its Settings to
            // UI/Dashboard/Foo.
            await HttpClient.PostJSendAsync("UI/Dashboard/" + AuditEvent.Name, AuditEvent.Settings);
        }
        finally
        {
            LoadState.LoadingFinished();
        }
    }
}
