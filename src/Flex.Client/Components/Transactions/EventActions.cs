/*
 * Renders a row-level actions menu: an ellipsis toggle opens a right-aligned dropdown whose items
 * depend on the parameters. With a CardholderKey, it offers links to that cardholder's InfoReady
 * pages. When an ancestor also cascades a DeactivateCardholderModal, it adds a Deactivate
 * Cardholder action that hands the key to that modal and opens it. Any ChildContent supplied by
 * the caller is appended after a divider. With neither a key nor ChildContent, the menu opens
 * empty.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Transactions;

[Authorize]
public class EventActions : ComponentBase {
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<BSDropdown>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<BSDropdownToggle>(2);
            __builder2.AddAttribute(3, "Class", "btn-link");
            // Bootstrap's static data-display keeps the menu from being repositioned by Popper.
            __builder2.AddAttribute(4, "data-display", "static");
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(6, "<i class=\"fad fa-ellipsis-v-alt\"></i>");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\r\n    ");
            __builder2.OpenComponent<BSDropdownMenu>(8);
            // Right-aligns the menu with its toggle from the large breakpoint up.
            __builder2.AddAttribute(9, "Class", "dropdown-menu-lg-right");
            __builder2.AddAttribute(10, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenComponent<BSDropdown>(11);
                __builder3.AddAttribute(12, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    // The InfoReady links and the quick action all need the key, so the whole
                    // block is skipped without one.
                    if (CardholderKey.HasValue)
                    {
                        __builder4.OpenComponent<BSDropdownHeader>(13);
                        __builder4.AddAttribute(14, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddMarkupContent(15, "<i class=\"fad fa-file-chart-line mr-1\"></i> Cardholder InfoReady...");
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(16, "\r\n                ");
                        __builder4.OpenComponent<BSDropdownItem>(17);
                        // Both links carry the key, in its ToShortGuid form, as the last path
                        // segment.
                        __builder4.AddAttribute(18, "Href", "/cardholder/infoready/hasaccessto/" + CardholderKey.Value.ToShortGuid());
                        __builder4.AddAttribute(19, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddContent(20, "Has Access To...");
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(21, "\r\n                ");
                        __builder4.OpenComponent<BSDropdownItem>(22);
                        __builder4.AddAttribute(23, "Href", "/cardholder/infoready/tracehistory/" + CardholderKey.Value.ToShortGuid());
                        __builder4.AddAttribute(24, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddContent(25, "Trace History");
                        }));
                        __builder4.CloseComponent();
                        
                        // The deactivate action needs a modal to drive. It therefore appears, with
                        // its divider and header, only when a modal is cascaded and a key is
                        // present.
                        if(DeactivateCardholderModal is not null)
                        {
                            __builder4.OpenComponent<BSDropdownItem>(26);
                            __builder4.AddAttribute(27, "IsDivider", true);
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(28, "\r\n                    ");
                            __builder4.OpenComponent<BSDropdownHeader>(29);
                            __builder4.AddAttribute(30, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddMarkupContent(31, "<i class=\"fad fa-bolt mr-1\"></i> Quick Actions...");
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(32, "\r\n                    ");
                            __builder4.OpenComponent<BSDropdownItem>(33);
                            __builder4.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DisableCardholder));
                            __builder4.AddAttribute(35, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.AddContent(36, "Deactivate Cardholder");
                            }));
                            __builder4.CloseComponent();

                        }
                    }

                    // This divider sits before the caller's items even when no built-in items were
                    // drawn above it.
                    if(ChildContent is not null){
                        __builder4.OpenComponent<BSDropdownItem>(37);
                        __builder4.AddAttribute(38, "IsDivider", true);
                        __builder4.CloseComponent();
                        __builder4.AddContent(39, ChildContent);
                    }
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    [Parameter] public Guid? CardholderKey { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>
    /// Cascaded by an ancestor; it is null when none provides one, and then the deactivate action
    /// is hidden.
    /// </summary>
    [CascadingParameter] public Cardholders.DeactivateCardholderModal DeactivateCardholderModal { get; set; }

    void DisableCardholder()
    {
        // Guards again at click time; with no key or no modal, it returns without effect.
        if(!CardholderKey.HasValue || DeactivateCardholderModal is null) return;
        // The key is set before Show, so the modal already holds this cardholder when it opens.
        DeactivateCardholderModal.CardholderUniqueKey = CardholderKey.Value;
        DeactivateCardholderModal.Show();
    }
}
