/*
 * Shows a modal holding a Bootstrap carousel with one slide per entry in AuditDetails; each slide
 * is a card with a table of that audit's fields and a link to the full audit page. The parent
 * calls Show with an audit key after this component has rendered. That key decides which slide
 * starts active. Show and Close both act on the BSModal instance captured during rendering. The
 * modal header's click and the footer button both route to Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BlazorStrap;
using Flex.Client.DataObjects.AuditHistory;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Flex.Client.Components.Audits;

[Authorize]
public partial class QuickView : ComponentBase
{
    [Inject]private IJSRuntime? Runtime { get; set; }
        
    [Parameter] public List<AuditDetails>? AuditDetails { get; set; }

    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it stays null until the first render;
    /// Show and Close both need it set.
    /// </summary>
    private BSModal Modal;

    private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";

    /// <summary>
    /// Drives both the header captions and the column order; RenderAudit builds each body row's
    /// cells in this same order, so a new column here needs a matching entry in its cells array.
    /// </summary>
    private static readonly string[] FieldColumns =
    {
        "FieldName",
        "TableName",
        "Value",
        "OriginalValue",
        "SystemOperation",
        "Operation"
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Class", "modal-partial-full");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<BSModalHeader>(3);
            modal.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            modal.AddAttribute(5, "ChildContent", (RenderFragment)(header => header.AddContent(6, "Quick View")));
            modal.CloseComponent();

            modal.OpenComponent<BSModalBody>(8);
            // The body is built by RenderCarousel on each render of the modal, so it reflects
            // whatever AuditDetails holds at that time.
            modal.AddAttribute(9, "ChildContent", (RenderFragment)RenderCarousel);
            modal.CloseComponent();

            modal.OpenComponent<BSModalFooter>(88);
            modal.AddAttribute(89, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<BSButton>(90);
                footer.AddAttribute(91, "Color", Color.Success);
                footer.AddAttribute(92, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                footer.AddAttribute(93, "ChildContent", (RenderFragment)(button =>
                    button.AddMarkupContent(94, "<i class=\"fad fa-times mr-2\"></i> Close")));
                footer.CloseComponent();
            }));
            modal.CloseComponent();
        }));
        // Stores the rendered BSModal in Modal; Blazor requires the capture to follow the
        // component's attributes and come before CloseComponent.
        builder.AddComponentReferenceCapture(95, reference => Modal = (BSModal)reference);
        builder.CloseComponent();
    }

    private void RenderCarousel(RenderTreeBuilder builder)
    {
        // A null or empty list renders an empty modal body instead of a carousel with no slides.
        if (AuditDetails?.Any() != true) return;

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "id", "carouselMain");
        builder.AddAttribute(12, "class", "carousel slide");
        builder.AddAttribute(13, "data-ride", "carousel");
        builder.AddAttribute(14, "data-interval", "0");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "carousel-inner");
        foreach (var details in AuditDetails)
        {
            RenderAudit(builder, details);
        }
        builder.CloseElement();

        // The prev and next controls find the carousel through the href "#carouselMain", so this
        // value must match the id set on the outer div.
        builder.AddMarkupContent(85, "<a class=\"carousel-control-prev\" href=\"#carouselMain\" role=\"button\" data-slide=\"prev\" style=\"width: 2%; background-image: none;\">"
            + "<span class=\"fa fa-chevron-left fa-lg\" style=\"color:gray;\" aria-hidden=\"true\"></span>"
            + "<span class=\"sr-only\">Previous</span></a>");
        builder.AddMarkupContent(86, "<a class=\"carousel-control-next\" href=\"#carouselMain\" role=\"button\" data-slide=\"next\" style=\"width: 2%; background-image: none;\">"
            + "<span class=\"fa fa-chevron-right fa-lg\" style=\"color:gray;\" aria-hidden=\"true\"></span>"
            + "<span class=\"sr-only\">Next</span></a>");

        builder.CloseElement();
    }

    private void RenderAudit(RenderTreeBuilder builder, AuditDetails details)
    {
        // Bootstrap's carousel shows the slide that carries the active class; only the slide whose
        // audit key equals the key given to Show gets it, and if no key matches, no slide is
        // marked active.
        var active = details.Audit.UniqueKey == _auditId ? "active" : string.Empty;

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", $"carousel-item {active} ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-md-8 offset-md-2");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "card-header bg-primary text-white");
        builder.AddContent(27, "Audit Fields - ");
        builder.AddContent(28, details.Audit.UniqueKey.ToShortGuid());
        builder.AddContent(29, " ");
        builder.OpenElement(30, "a");
        builder.AddAttribute(31, "class", "float-right");
        builder.AddAttribute(32, "href", "audit/" + details.Audit.UniqueKey.ToShortGuid());
        builder.AddContent(33, "See Full Details");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "card-body p-0");

        builder.OpenElement(37, "table");
        builder.AddAttribute(38, "class", "table table-striped");

        builder.OpenElement(39, "thead");
        builder.OpenElement(40, "tr");
        // Sequence numbers step by 4 per column, so the six headers use 41–43 up to 61–63 and stay
        // below tbody's 65. Humanize with title casing splits the names into words, so
        // "OriginalValue" becomes "Original Value".
        for (var i = 0; i < FieldColumns.Length; i++)
        {
            builder.OpenElement(41 + i * 4, "th");
            builder.AddAttribute(42 + i * 4, "scope", "col");
            builder.AddContent(43 + i * 4, FieldColumns[i].Humanize(LetterCasing.Title));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(65, "tbody");
        foreach (var field in details.Fields)
        {
            // Must stay in FieldColumns order; the two operation values are turned into strings
            // for display.
            object[] cells =
            {
                field.FieldName,
                field.TableName,
                field.Value,
                field.OriginalValue,
                field.SystemOperation.ToString(),
                field.Operation.ToString()
            };

            builder.OpenElement(66, "tr");
            // Sequence numbers step by 3, so the six cells use 67 through 83 and stay below the
            // carousel controls at 85 and 86.
            for (var i = 0; i < cells.Length; i++)
            {
                builder.OpenElement(67 + i * 3, "td");
                builder.AddContent(68 + i * 3, cells[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // These six calls close, innermost first, the table, card body, card, column, row and
        // carousel item opened above.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shared by the header's OnClick and the footer button; it requests a re-render through the
    /// component's dispatcher, then hides the modal.
    /// </summary>
    private async Task Close()
    {
        await InvokeAsync(StateHasChanged);
        Modal.Hide();
    }

    private Guid _auditId;

    /// <summary>
    /// Only valid after the first render, because Modal is null before then. The key is stored
    /// before showing so that the next render of the slides marks the matching one active.
    /// </summary>
    public void Show(Guid auditId)
    {
        _auditId = auditId;
        Modal.Show();
    }
}
