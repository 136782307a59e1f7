/*
 * Renders a per-cardholder actions dropdown by building the Blazor render tree by hand. The tree
 * has an ellipsis toggle and a menu of InfoReady report links, an audit-history link, an optional
 * quick-actions section and optional items from the caller. All links use the short form of the
 * cardholder key. The deactivate item appears only when an ancestor cascades a
 * DeactivateCardholderModal, and clicking it hands the key to that shared modal and opens it.
 */
using BlazorStrap;
using Flex.Client.Pages.Audits;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public class CardholderActions : ComponentBase
    {
        /// <summary>
        /// Both null and Guid.Empty count as no cardholder, and the component then renders nothing
        /// at all.
        /// </summary>
        [Parameter] public Guid? UniqueKey { get; set; }
        /// <summary>
        /// Extra menu items from the parent, placed after a divider at the end of the item list.
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// Comes from an ancestor's cascading value; when none is supplied, the quick-actions
        /// section is left out and DisableCardholder does nothing.
        /// </summary>
        [CascadingParameter]
        public DeactivateCardholderModal DeactivateCardholderModal { get; set; }

        /// <summary>
        /// Sequence numbers are literals fixed per source position so Blazor's diff can match
        /// frames between renders when the conditional sections appear or vanish; reusing or
        /// computing them would break that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning before any frame is opened leaves the component's output empty.
            if (!UniqueKey.HasValue || UniqueKey == Guid.Empty)
                return;

            builder.OpenComponent<BSDropdown>(0);
            // These nested ChildContent lambdas are not run here; each runs when its BlazorStrap
            // component renders its content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(dropdown =>
            {
                dropdown.OpenComponent<BSDropdownToggle>(2);
                dropdown.AddAttribute(3, "Class", "btn-link");
                dropdown.AddAttribute(4, "data-display", "static");
                dropdown.AddAttribute(5, "ChildContent", (RenderFragment)(toggle =>
                {
                    toggle.AddMarkupContent(6, "<i class=\"fad fa-ellipsis-v-alt\"></i>");
                }));
                dropdown.CloseComponent();
                // Whitespace markup only reproduces template spacing between elements and has no
                // behaviour.
                dropdown.AddMarkupContent(7, "\r\n        ");
                dropdown.OpenComponent<BSDropdownMenu>(8);
                dropdown.AddAttribute(9, "Class", "dropdown-menu-lg-right");
                dropdown.AddAttribute(10, "ChildContent", (RenderFragment)(menu =>
                {
                    // The inner BSDropdown wraps every menu item, including any ChildContent added
                    // at the end.
                    menu.OpenComponent<BSDropdown>(11);
                    menu.AddAttribute(12, "ChildContent", (RenderFragment)(items =>
                    {
                        // One shortened key is computed per render of the items and shared by all
                        // three links below.
                        var shortKey = UniqueKey.Value.ToShortGuid();

                        items.OpenComponent<BSDropdownHeader>(13);
                        items.AddAttribute(14, "ChildContent", (RenderFragment)(header =>
                        {
                            header.AddMarkupContent(15, "<i class=\"fad fa-file-chart-line mr-1\"></i> InfoReady...");
                        }));
                        items.CloseComponent();
                        items.AddMarkupContent(16, "\r\n                ");

                        items.OpenComponent<BSDropdownItem>(17);
                        items.AddAttribute(18, "Href", "/cardholder/infoready/hasaccessto/" + shortKey);
                        items.AddAttribute(19, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddContent(20, "Has Access To...");
                        }));
                        items.CloseComponent();
                        items.AddMarkupContent(21, "\r\n                ");

                        items.OpenComponent<BSDropdownItem>(22);
                        items.AddAttribute(23, "Href", "/cardholder/infoready/tracehistory/" + shortKey);
                        items.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddContent(25, "Trace History");
                        }));
                        items.CloseComponent();
                        items.AddMarkupContent(26, "\r\n                ");

                        items.OpenComponent<BSDropdownItem>(27);
                        // The enum value is interpolated by name, so the path segment reads
                        // Cardholder.
                        items.AddAttribute(28, "Href", $"/audits/{AuditType.Cardholder}/{shortKey}");
                        items.AddAttribute(29, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddMarkupContent(30, "<i class=\"fas fa-abacus mr-1\"></i>Audit History");
                        }));
                        items.CloseComponent();

                        // Without a cascaded modal there is nothing to open, so the divider,
                        // header and deactivate item are all skipped together.
                        if (DeactivateCardholderModal != null)
                        {
                            items.OpenComponent<BSDropdownItem>(31);
                            items.AddAttribute(32, "IsDivider", true);
                            items.CloseComponent();
                            items.AddMarkupContent(33, "\r\n                    ");

                            items.OpenComponent<BSDropdownHeader>(34);
                            items.AddAttribute(35, "ChildContent", (RenderFragment)(header =>
                            {
                                header.AddMarkupContent(36, "<i class=\"fad fa-bolt mr-1\"></i> Quick Actions...");
                            }));
                            items.CloseComponent();
                            items.AddMarkupContent(37, "\r\n                    ");

                            items.OpenComponent<BSDropdownItem>(38);
                            // Passing this as the receiver makes the component re-render after the
                            // click handler finishes.
                            items.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DisableCardholder));
                            items.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                            {
                                item.AddContent(41, "Deactivate Cardholder");
                            }));
                            items.CloseComponent();
                        }

                        // The divider is emitted only when there is caller content, so an empty
                        // menu tail gets no stray separator.
                        if (ChildContent != null)
                        {
                            items.OpenComponent<BSDropdownItem>(42);
                            items.AddAttribute(43, "IsDivider", true);
                            items.CloseComponent();
                            items.AddContent(44, ChildContent);
                        }
                    }));
                    menu.CloseComponent();
                }));
                dropdown.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Re-checks both values because it runs on click, after rendering, and they may have
        /// changed since. The key is set before Show so the modal opens for this cardholder rather
        /// than a previous one.
        /// </summary>
        private void DisableCardholder()
        {
            if (UniqueKey == null || DeactivateCardholderModal == null)
                return;
            DeactivateCardholderModal.CardholderUniqueKey = UniqueKey.Value;
            DeactivateCardholderModal.Show();
        }
    }
}
