/*
 * Renders the site shell: a dark, fixed-top BlazorStrap navbar with a brand link and one Home
 * link, then a Bootstrap grid row holding a sidebar of NavLink entries for the blazorstrap pages
 * and a main column that shows the routed page's Body. The whole tree is built in BuildRenderTree
 * as one flat run of open, attribute, content and close calls on the RenderTreeBuilder. Children
 * of components are passed as nested RenderFragment lambdas, which run when that child component
 * renders. Every Open call needs a matching Close of the same kind in reverse order. Attributes
 * must be added straight after their Open call, before any child content.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Flex.AspNetCore.Shared;

/// <summary>
/// Acts as a layout component: LayoutComponentBase supplies the Body parameter, which holds the
/// content of the page being laid out, and this class only decides where that content sits.
/// </summary>
public class BootstrapLayout : LayoutComponentBase
{
    /// <summary>
    /// The first integer of each call is a sequence number. They run from 0 to 284 in call order,
    /// continuing inside the nested lambdas. Blazor's diff matches frames between renders by these
    /// numbers, so each must stay fixed for its call site and rise in source order. When inserting
    /// a call, give it a number between its neighbours' or renumber everything after it. Numbers
    /// that repeat or go backwards make the diff less able to match old frames with new ones.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Opens the BlazorStrap navbar component. Its attributes must follow at once. Its inner
        // markup is not written here but passed as the ChildContent fragment at sequence 4.
        __builder.OpenComponent<BSNavbar>(0);
        // RuntimeHelpers.TypeCheck<bool> returns its argument unchanged. It only forces the value
        // to be checked as a bool at build time, so a wrongly typed value fails the build instead
        // of failing when the component receives its parameters.
        __builder.AddAttribute(1, "IsFixedTop", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddAttribute(2, "IsDark", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // navbar-expand keeps the menu expanded at every width, so no toggler is involved.
        // flex-column stacks the brand above the nav below Bootstrap's md breakpoint, and
        // flex-md-row places them side by side from md up.
        __builder.AddAttribute(3, "Class", "navbar-expand flex-column flex-md-row bd-navbar");
        // BSNavbar invokes this lambda with its own builder (__builder2) when it renders.
        // Everything added inside therefore lands within the navbar's markup, even though the
        // sequence numbers carry on from the outer method.
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // AddMarkupContent inserts the string as raw HTML in a single static frame, so the
            // brand link is not diffed element by element, and any edit must keep the string valid
            // HTML. Its href of / points at the app root. The trailing line break and spaces are
            // only whitespace text.
            __builder2.AddMarkupContent(5, "<a class=\"navbar-brand mr-0 mr-md-2\" href=\"/\" aria-label=\"Blazorstrap\">Flex UI Theme</a>\r\n    ");
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "navbar-nav-scroll");
            // BSNav is a component, so it is closed below with CloseComponent, while the div
            // around it is closed with CloseElement.
            __builder2.OpenComponent<BSNav>(8);
            __builder2.AddAttribute(9, "IsList", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddAttribute(10, "class", "navbar-nav bd-navbar-nav flex-row");
            // This is the second of three nested fragment levels (BSNav, BSNavItem, NavLink). Each
            // lambda gets the builder of the component that invokes it, so the Home link ends up
            // inside BSNavItem, inside BSNav.
            __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<BSNavItem>(12);
                __builder3.AddAttribute(13, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    // NavLink renders an anchor and adds its active CSS class when the current URL
                    // matches the href. No Match attribute is given here, so the default prefix
                    // matching applies.
                    __builder4.OpenComponent<NavLink>(14);
                    // With prefix matching, an href of / is a prefix of every URL under the app
                    // root, so this navbar Home link counts as active on every page. For example,
                    // it stays highlighted on /blazorstrap/alerts.
                    __builder4.AddAttribute(15, "Href", "/");
                    __builder4.AddAttribute(16, "ChildContent", (RenderFragment)((__builder5) =>
                    {
                        // AddContent HTML-encodes its string. Unlike AddMarkupContent, markup
                        // characters placed here would appear as literal text.
                        __builder5.AddContent(17, "Home");
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            // The closing order mirrors the opening order: NavLink and BSNavItem closed above,
            // then BSNav here, then the div opened with OpenElement. This keeps the open and close
            // frames balanced.
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }
        ));
        // Ends the navbar component. Everything after this renders as a sibling of the navbar
        // rather than inside it.
        __builder.CloseComponent();
        // This text node holds only whitespace between the navbar and the grid container.
        __builder.AddMarkupContent(18, "\r\n\r\n");
        // container-fluid spans the full viewport width. It stays open until the last CloseElement
        // of the method, so it wraps both the sidebar and the main column.
        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "container-fluid");
        __builder.OpenElement(21, "div");
        // flex-xl-nowrap stops the row's columns from wrapping onto a new line from the xl
        // breakpoint up.
        __builder.AddAttribute(22, "class", "row flex-xl-nowrap");
        __builder.OpenElement(23, "div");
        // The sidebar column takes all 12 grid columns on small screens, 3 from md and 2 from xl.
        // Paired with the main column's 9 and 8, that gives 3 + 9 = 12 at md and 2 + 8 = 10 at xl,
        // leaving 2 grid columns unused at xl.
        __builder.AddAttribute(24, "class", "col-12 col-md-3 col-xl-2 bd-sidebar");
        __builder.OpenElement(25, "nav");
        // In Bootstrap's stylesheet, an element with the collapse class is hidden unless it also
        // has the show class. Whether this sidebar nav is visible therefore depends on that class
        // being added or on other CSS overriding the rule.
        __builder.AddAttribute(26, "class", "collapse bd-links");
        __builder.AddAttribute(27, "id", "bd-docs-nav");
        // Every sidebar entry repeats the same shape: a bd-toc-item div holding a NavLink with
        // class bd-toc-link, an icon span and a label, then an empty ul.bd-sidenav markup block.
        // To add an entry, copy one block, change the href and label, and keep the sequence
        // numbers rising.
        __builder.OpenElement(28, "div");
        __builder.AddAttribute(29, "class", "bd-toc-item");
        // NavLink passes extra attributes such as class and href onto the anchor it renders. When
        // the link matches the current URL, it appends its active class to the class value.
        __builder.OpenComponent<NavLink>(30);
        __builder.AddAttribute(31, "class", "bd-toc-link");
        // The href has no leading slash, so NavLink resolves it against the app's base URI. With a
        // base of /, it becomes /blazorstrap.
        __builder.AddAttribute(32, "href", "blazorstrap");
        // NavLinkMatch.All makes this link active only on an exact URL match. Under the default
        // prefix matching, /blazorstrap would also be active on /blazorstrap/alerts,
        // /blazorstrap/badges and every other sidebar page, so two entries would be highlighted at
        // once.
        __builder.AddAttribute(33, "Match", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Routing.NavLinkMatch>(Microsoft.AspNetCore.Components.Routing.NavLinkMatch.All));
        __builder.AddAttribute(34, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // The icon span is marked aria-hidden, so screen readers announce only the label. The
            // trailing line break and spaces become whitespace inside the anchor.
            __builder2.AddMarkupContent(35, "<span class=\"oi oi-home\" aria-hidden=\"true\"></span> Home\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        // This block comes after the NavLink but still sits inside the bd-toc-item div, so each
        // entry renders an empty list under its link.
        __builder.AddMarkupContent(36, "   <ul class=\"nav bd-sidenav\"></ul>");
        // Closes the bd-toc-item div. The whitespace markup that follows only separates entries.
        __builder.CloseElement();
        __builder.AddMarkupContent(37, "\r\n                ");
        __builder.OpenElement(38, "div");
        __builder.AddAttribute(39, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(40);
        __builder.AddAttribute(41, "class", "bd-toc-link");
        // This link and every later sidebar link use the default prefix matching. Each is also
        // active on deeper paths that extend its href with a slash, such as blazorstrap/alerts/x.
        __builder.AddAttribute(42, "href", "blazorstrap/alerts");
        __builder.AddAttribute(43, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // From here on, every entry uses the oi-list-rich icon. Only the href and the label
            // text change between entries.
            __builder2.AddMarkupContent(44, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Alerts\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(45, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(46, "\r\n                ");
        __builder.OpenElement(47, "div");
        __builder.AddAttribute(48, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(49);
        __builder.AddAttribute(50, "class", "bd-toc-link");
        __builder.AddAttribute(51, "href", "blazorstrap/badges");
        __builder.AddAttribute(52, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(53, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Badges\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(54, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(55, "\r\n                ");
        __builder.OpenElement(56, "div");
        __builder.AddAttribute(57, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(58);
        __builder.AddAttribute(59, "class", "bd-toc-link");
        __builder.AddAttribute(60, "href", "blazorstrap/breadcrumbs");
        __builder.AddAttribute(61, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(62, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Breadcrumbs\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(63, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(64, "\r\n                ");
        __builder.OpenElement(65, "div");
        __builder.AddAttribute(66, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(67);
        __builder.AddAttribute(68, "class", "bd-toc-link");
        __builder.AddAttribute(69, "href", "blazorstrap/buttons");
        __builder.AddAttribute(70, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(71, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Buttons\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(72, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(73, "\r\n                ");
        __builder.OpenElement(74, "div");
        __builder.AddAttribute(75, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(76);
        __builder.AddAttribute(77, "class", "bd-toc-link");
        // The label and the href are independent strings. The label reads Button Groups, while the
        // href is blazorstrap/buttongroups with no separator.
        __builder.AddAttribute(78, "href", "blazorstrap/buttongroups");
        __builder.AddAttribute(79, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(80, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Button Groups\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(81, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(82, "\r\n                ");
        __builder.OpenElement(83, "div");
        __builder.AddAttribute(84, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(85);
        __builder.AddAttribute(86, "class", "bd-toc-link");
        __builder.AddAttribute(87, "href", "blazorstrap/cards");
        __builder.AddAttribute(88, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(89, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Cards\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(90, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(91, "\r\n                ");
        __builder.OpenElement(92, "div");
        __builder.AddAttribute(93, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(94);
        __builder.AddAttribute(95, "class", "bd-toc-link");
        __builder.AddAttribute(96, "href", "blazorstrap/carousels");
        __builder.AddAttribute(97, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(98, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Carousels\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(99, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(100, "\r\n                ");
        __builder.OpenElement(101, "div");
        __builder.AddAttribute(102, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(103);
        __builder.AddAttribute(104, "class", "bd-toc-link");
        __builder.AddAttribute(105, "href", "blazorstrap/collapse");
        __builder.AddAttribute(106, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(107, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Collapse\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(108, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(109, "\r\n                ");
        __builder.OpenElement(110, "div");
        __builder.AddAttribute(111, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(112);
        __builder.AddAttribute(113, "class", "bd-toc-link");
        __builder.AddAttribute(114, "href", "blazorstrap/dropdowns");
        __builder.AddAttribute(115, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(116, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Dropdowns\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(117, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(118, "\r\n                ");
        __builder.OpenElement(119, "div");
        __builder.AddAttribute(120, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(121);
        __builder.AddAttribute(122, "class", "bd-toc-link");
        __builder.AddAttribute(123, "href", "blazorstrap/figures");
        __builder.AddAttribute(124, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(125, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Figures\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(126, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(127, "\r\n                ");
        __builder.OpenElement(128, "div");
        __builder.AddAttribute(129, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(130);
        __builder.AddAttribute(131, "class", "bd-toc-link");
        __builder.AddAttribute(132, "href", "blazorstrap/forms");
        __builder.AddAttribute(133, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(134, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Forms\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(135, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(136, "\r\n                ");
        __builder.OpenElement(137, "div");
        __builder.AddAttribute(138, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(139);
        __builder.AddAttribute(140, "class", "bd-toc-link");
        __builder.AddAttribute(141, "href", "blazorstrap/images");
        __builder.AddAttribute(142, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(143, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Images\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(144, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(145, "\r\n                ");
        __builder.OpenElement(146, "div");
        __builder.AddAttribute(147, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(148);
        __builder.AddAttribute(149, "class", "bd-toc-link");
        __builder.AddAttribute(150, "href", "blazorstrap/jumbotrons");
        __builder.AddAttribute(151, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(152, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Jumbotrons\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(153, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(154, "\r\n                ");
        __builder.OpenElement(155, "div");
        __builder.AddAttribute(156, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(157);
        __builder.AddAttribute(158, "class", "bd-toc-link");
        __builder.AddAttribute(159, "href", "blazorstrap/layout");
        __builder.AddAttribute(160, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(161, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Layout\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(162, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(163, "\r\n                ");
        __builder.OpenElement(164, "div");
        __builder.AddAttribute(165, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(166);
        __builder.AddAttribute(167, "class", "bd-toc-link");
        // As with button groups, the label List Groups and the href listgroups differ. Changing
        // one does not change the other.
        __builder.AddAttribute(168, "href", "blazorstrap/listgroups");
        __builder.AddAttribute(169, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(170, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> List Groups\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(171, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(172, "\r\n                ");
        __builder.OpenElement(173, "div");
        __builder.AddAttribute(174, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(175);
        __builder.AddAttribute(176, "class", "bd-toc-link");
        __builder.AddAttribute(177, "href", "blazorstrap/media");
        __builder.AddAttribute(178, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(179, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Media\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(180, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(181, "\r\n                ");
        __builder.OpenElement(182, "div");
        __builder.AddAttribute(183, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(184);
        __builder.AddAttribute(185, "class", "bd-toc-link");
        __builder.AddAttribute(186, "href", "blazorstrap/modals");
        __builder.AddAttribute(187, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(188, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Modals\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(189, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(190, "\r\n                ");
        __builder.OpenElement(191, "div");
        __builder.AddAttribute(192, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(193);
        __builder.AddAttribute(194, "class", "bd-toc-link");
        // blazorstrap/navs is not a prefix of blazorstrap/navbars, because the two part at s
        // versus b. Prefix matching therefore never highlights both entries together.
        __builder.AddAttribute(195, "href", "blazorstrap/navs");
        __builder.AddAttribute(196, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(197, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Navs\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(198, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(199, "\r\n                ");
        __builder.OpenElement(200, "div");
        __builder.AddAttribute(201, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(202);
        __builder.AddAttribute(203, "class", "bd-toc-link");
        __builder.AddAttribute(204, "href", "blazorstrap/navbars");
        __builder.AddAttribute(205, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(206, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Navbars\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(207, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(208, "\r\n                ");
        __builder.OpenElement(209, "div");
        __builder.AddAttribute(210, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(211);
        __builder.AddAttribute(212, "class", "bd-toc-link");
        __builder.AddAttribute(213, "href", "blazorstrap/pagination");
        __builder.AddAttribute(214, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(215, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Pagination\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(216, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(217, "\r\n                ");
        __builder.OpenElement(218, "div");
        __builder.AddAttribute(219, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(220);
        __builder.AddAttribute(221, "class", "bd-toc-link");
        __builder.AddAttribute(222, "href", "blazorstrap/popovers");
        __builder.AddAttribute(223, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(224, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Popovers\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(225, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(226, "\r\n                ");
        __builder.OpenElement(227, "div");
        __builder.AddAttribute(228, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(229);
        __builder.AddAttribute(230, "class", "bd-toc-link");
        __builder.AddAttribute(231, "href", "blazorstrap/progress");
        __builder.AddAttribute(232, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(233, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Progress\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(234, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(235, "\r\n                ");
        __builder.OpenElement(236, "div");
        __builder.AddAttribute(237, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(238);
        __builder.AddAttribute(239, "class", "bd-toc-link");
        __builder.AddAttribute(240, "href", "blazorstrap/tables");
        __builder.AddAttribute(241, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(242, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Tables\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(243, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(244, "\r\n                ");
        __builder.OpenElement(245, "div");
        __builder.AddAttribute(246, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(247);
        __builder.AddAttribute(248, "class", "bd-toc-link");
        __builder.AddAttribute(249, "href", "blazorstrap/tabs");
        __builder.AddAttribute(250, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(251, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Tabs\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(252, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(253, "\r\n                ");
        __builder.OpenElement(254, "div");
        __builder.AddAttribute(255, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(256);
        __builder.AddAttribute(257, "class", "bd-toc-link");
        __builder.AddAttribute(258, "href", "blazorstrap/toasts");
        __builder.AddAttribute(259, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(260, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Toasts\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(261, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(262, "\r\n                ");
        __builder.OpenElement(263, "div");
        __builder.AddAttribute(264, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(265);
        __builder.AddAttribute(266, "class", "bd-toc-link");
        __builder.AddAttribute(267, "href", "blazorstrap/toggles");
        __builder.AddAttribute(268, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(269, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Toggles\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(270, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        __builder.AddMarkupContent(271, "\r\n                ");
        __builder.OpenElement(272, "div");
        __builder.AddAttribute(273, "class", "bd-toc-item");
        __builder.OpenComponent<NavLink>(274);
        __builder.AddAttribute(275, "class", "bd-toc-link");
        __builder.AddAttribute(276, "href", "blazorstrap/tooltips");
        __builder.AddAttribute(277, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.AddMarkupContent(278, "<span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> Tooltips\r\n                    ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(279, "   <ul class=\"nav bd-sidenav\"></ul>");
        __builder.CloseElement();
        // Closes the sidebar nav element opened with the collapse class.
        __builder.CloseElement();
        // Closes the sidebar column div. The main element below becomes its sibling within the
        // row.
        __builder.CloseElement();
        // This markup holds only whitespace between the sidebar column and the main column.
        __builder.AddMarkupContent(280, "\r\n\r\n        ");
        // The main column takes 12 grid columns on small screens, so it stacks under the sidebar.
        // It takes 9 from md and 8 from xl. py-md-3 and pl-md-5 add padding only from md up.
        __builder.OpenElement(281, "main");
        __builder.AddAttribute(282, "class", "col-12 col-md-9 col-xl-8 py-md-3 pl-md-5 bd-content");
        __builder.AddAttribute(283, "role", "main");
        // Body is the page content supplied through LayoutComponentBase. It is the only part of
        // this layout that changes from page to page. When Body is null, AddContent renders
        // nothing here.
        __builder.AddContent(284, Body);
        __builder.CloseElement();
        // Closes the row. The next call closes container-fluid, which leaves every Open call in
        // the method matched by a Close before it returns.
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
