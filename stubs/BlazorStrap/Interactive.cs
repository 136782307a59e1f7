// Stand-in for BlazorStrap 1.x (not served here): buttons, modals, dropdowns, navbar, collapse,
// popover and tooltip as plain Bootstrap 4 HTML; open and closed states are kept by the components.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorStrap
{
    public class BSButton : BootstrapComponent
    {
        [Parameter] public Color Color { get; set; } = Color.Primary;
        [Parameter] public Size Size { get; set; }
        [Parameter] public bool IsActive { get; set; }
        [Parameter] public bool IsDisabled { get; set; }
        [Parameter] public ButtonType ButtonType { get; set; }
        [Parameter] public string Href { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override string Tag => Href != null || ButtonType == ButtonType.Link ? "a" : "button";

        protected override string Classes => EnumExtensions.Join("btn",
            Color.ToDescriptionString() is { Length: > 0 } color ? "btn-" + color : null,
            Size.ToDescriptionString() is { Length: > 0 } size ? "btn-" + size : null,
            IsActive ? "active" : null, IsDisabled && Tag == "a" ? "disabled" : null);

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            builder.AddAttribute(3, "id", Id);
            if (Tag == "a") builder.AddAttribute(4, "href", Href);
            else builder.AddAttribute(4, "type", ButtonType == ButtonType.Submit ? "submit" : ButtonType == ButtonType.Reset ? "reset" : "button");
            builder.AddAttribute(5, "disabled", IsDisabled);
            if (OnClick.HasDelegate) builder.AddAttribute(6, "onclick", OnClick);
        }
    }

    public class BSModal : BootstrapComponent
    {
        [Parameter] public bool IsCentered { get; set; }
        [Parameter] public Size Size { get; set; }
        [Parameter] public bool IgnoreClickOnBackdrop { get; set; }
        [Parameter] public bool IgnoreEscape { get; set; }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Show only sets IsOpen and rerenders. The real BlazorStrap 1.x modal also calls
        /// JavaScript to add the modal-open class to the page body, and this stub does not.
        /// </summary>
        public void Show()
        {
            IsOpen = true;
            InvokeAsync(StateHasChanged);
        }

        public void Hide()
        {
            IsOpen = false;
            InvokeAsync(StateHasChanged);
        }

        protected override string Classes => EnumExtensions.Join("modal", IsOpen ? "show" : null);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, UnknownParameters);
            builder.AddAttribute(2, "class", EnumExtensions.Join(Classes, Class));
            // Opening and closing here only switches this inline display style and adds or drops
            // the backdrop element below. No script runs and the page body is left unchanged,
            // unlike the real modal.
            builder.AddAttribute(3, "style", IsOpen ? "display: block" : "display: none");
            builder.AddAttribute(4, "tabindex", "-1");
            builder.AddAttribute(19, "role", "dialog");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { if (!IgnoreClickOnBackdrop) Hide(); }));
            builder.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => { if (e.Key == "Escape" && !IgnoreEscape) Hide(); }));
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", EnumExtensions.Join("modal-dialog", IsCentered ? "modal-dialog-centered" : null,
                Size.ToDescriptionString() is { Length: > 0 } size ? "modal-" + size : null));
            builder.AddAttribute(9, "role", "document");
            builder.AddEventStopPropagationAttribute(10, "onclick", true);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "modal-content");
            builder.OpenComponent<CascadingValue<BSModal>>(13);
            builder.AddAttribute(14, "Value", this);
            builder.AddAttribute(15, "IsFixed", true);
            builder.AddAttribute(16, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            if (!IsOpen) return;
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "modal-backdrop show");
            builder.CloseElement();
        }
    }

    public class BSModalHeader : BootstrapComponent
    {
        [CascadingParameter] public BSModal Modal { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override string Classes => "modal-header";

        protected override void AddContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(11, "h5");
            builder.AddAttribute(12, "class", "modal-title");
            builder.AddContent(13, ChildContent);
            builder.CloseElement();
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "class", "close");
            builder.AddAttribute(17, "aria-label", "Close");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async e =>
            {
                if (OnClick.HasDelegate) await OnClick.InvokeAsync(e);
                else Modal?.Hide();
            }));
            builder.AddMarkupContent(19, "<span aria-hidden=\"true\">&times;</span>");
            builder.CloseElement();
        }
    }

    public class BSModalBody : BootstrapComponent
    {
        protected override string Classes => "modal-body";
    }

    public class BSModalFooter : BootstrapComponent
    {
        protected override string Classes => "modal-footer";
    }

    /// <summary>What a dropdown toggle opens: a BSDropdown or a BSNavItem with IsDropdown.</summary>
    public abstract class DropdownParent : BootstrapComponent
    {
        public bool IsOpen { get; private set; }

        public void Toggle(bool open)
        {
            IsOpen = open;
            StateHasChanged();
        }

        protected override void AddContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<DropdownParent>>(11);
            builder.AddAttribute(12, "Value", this);
            builder.AddAttribute(13, "IsFixed", false);
            builder.AddAttribute(14, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public class BSDropdown : DropdownParent
    {
        protected override string Classes => EnumExtensions.Join("dropdown", IsOpen ? "show" : null);
    }

    public class BSDropdownToggle : BootstrapComponent
    {
        [CascadingParameter] public DropdownParent Parent { get; set; }
        [Parameter] public Color Color { get; set; }
        [Parameter] public bool IsLink { get; set; }

        protected override string Tag => IsLink ? "a" : "button";

        protected override string Classes => EnumExtensions.Join(IsLink ? "nav-link" : "btn",
            !IsLink && Color.ToDescriptionString() is { Length: > 0 } color ? "btn-" + color : null, "dropdown-toggle");

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            if (IsLink) builder.AddAttribute(3, "href", "javascript:void(0)");
            else builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "aria-expanded", Parent?.IsOpen == true ? "true" : "false");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Parent?.Toggle(!Parent.IsOpen)));
        }
    }

    public class BSDropdownMenu : BootstrapComponent
    {
        [CascadingParameter] public DropdownParent Parent { get; set; }
        [Parameter] public bool Right { get; set; }

        protected override string Classes => EnumExtensions.Join("dropdown-menu",
            Right ? "dropdown-menu-right" : null, Parent?.IsOpen == true ? "show" : null);
    }

    public class BSDropdownItem : BootstrapComponent
    {
        [CascadingParameter] public DropdownParent Parent { get; set; }
        [Parameter] public string Href { get; set; }
        [Parameter] public bool IsDisabled { get; set; }
        [Parameter] public bool IsDivider { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override string Tag => IsDivider ? "div" : "a";

        protected override string Classes => IsDivider ? "dropdown-divider" : EnumExtensions.Join("dropdown-item", IsDisabled ? "disabled" : null);

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            if (IsDivider) return;
            builder.AddAttribute(3, "href", Href ?? "javascript:void(0)");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async e =>
            {
                if (IsDisabled) return;
                Parent?.Toggle(false);
                await OnClick.InvokeAsync(e);
            }));
        }

        protected override void AddContent(RenderTreeBuilder builder)
        {
            if (!IsDivider) base.AddContent(builder);
        }
    }

    public class BSDropdownHeader : BootstrapComponent
    {
        protected override string Tag => "h6";
        protected override string Classes => "dropdown-header";
    }

    public class BSNavbar : BootstrapComponent
    {
        [Parameter] public bool IsExpand { get; set; }
        [Parameter] public bool IsDark { get; set; }
        [Parameter] public bool IsFixedTop { get; set; }
        [Parameter] public Color Color { get; set; }

        protected override string Tag => "nav";

        protected override string Classes => EnumExtensions.Join("navbar", IsExpand ? "navbar-expand-lg" : null,
            IsDark ? "navbar-dark" : "navbar-light", Color.ToDescriptionString() is { Length: > 0 } color ? "bg-" + color : null,
            IsFixedTop ? "fixed-top" : null);
    }

    public class BSNavbarBrand : BootstrapComponent
    {
        protected override string Tag => "a";
        protected override string Classes => "navbar-brand";
        protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(3, "href", "");
    }

    public class BSNavbarToggler : BootstrapComponent
    {
        [Parameter] public EventCallback<MouseEventArgs> Clicked { get; set; }

        protected override string Tag => "button";
        protected override string Classes => "navbar-toggler";

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            builder.AddAttribute(3, "type", "button");
            if (Clicked.HasDelegate) builder.AddAttribute(4, "onclick", Clicked);
        }

        protected override void AddContent(RenderTreeBuilder builder) =>
            builder.AddMarkupContent(11, "<span class=\"navbar-toggler-icon\"></span>");
    }

    public class BSNav : BootstrapComponent
    {
        [Parameter] public bool IsList { get; set; }
        [Parameter] public bool IsNavbar { get; set; }
        protected override string Tag => IsList ? "ul" : "nav";
        protected override string Classes => IsNavbar ? "navbar-nav" : "nav";
    }

    public class BSNavItem : DropdownParent
    {
        [Parameter] public bool IsDropdown { get; set; }
        protected override string Tag => "li";
        protected override string Classes => EnumExtensions.Join("nav-item", IsDropdown ? "dropdown" : null, IsOpen ? "show" : null);
    }

    public class BSCollapse : BootstrapComponent
    {
        [Parameter] public bool IsOpen { get; set; }
        [Parameter] public bool IsNavbar { get; set; }
        protected override string Classes => EnumExtensions.Join("collapse", IsNavbar ? "navbar-collapse" : null, IsOpen ? "show" : null);
    }

    public class BSPopover : BootstrapComponent
    {
        [Parameter] public string Target { get; set; }
        [Parameter] public bool IsOpen { get; set; }
        [Parameter] public Placement Placement { get; set; }

        protected override string Classes => EnumExtensions.Join("popover", "bs-popover-" + Placement.ToString().ToLowerInvariant());

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsOpen) base.BuildRenderTree(builder);
        }

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            builder.AddAttribute(3, "role", "tooltip");
            builder.AddAttribute(4, "data-target", Target);
            // This fixed style places the popover under its own parent element, and Target is only
            // written out as data-target. The real BlazorStrap popover instead finds the element
            // with the Target id and positions itself against it through Popper.js.
            builder.AddAttribute(5, "style", "position: absolute; top: 100%; right: 0; display: block");
        }
    }

    public class BSPopoverHeader : BootstrapComponent
    {
        protected override string Tag => "h3";
        protected override string Classes => "popover-header";
    }

    public class BSPopoverBody : BootstrapComponent
    {
        protected override string Classes => "popover-body";
    }

    /// <summary>Rendered after its target; the stylesheet shows it while the element before it is hovered.</summary>
    public class BSTooltip : BootstrapComponent
    {
        [Parameter] public string Target { get; set; }
        [Parameter] public Placement Placement { get; set; }

        protected override string Classes => EnumExtensions.Join("tooltip", "bs-tooltip-" + Placement.ToString().ToLowerInvariant());

        protected override void AddAttributes(RenderTreeBuilder builder)
        {
            builder.AddAttribute(3, "role", "tooltip");
            // Target is only written out as data-target, so placement and hover showing come from
            // the stylesheet alone. The real BlazorStrap tooltip attaches to the element with that
            // id and positions itself through Popper.js.
            builder.AddAttribute(4, "data-target", Target);
        }

        protected override void AddContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "tooltip-inner");
            builder.AddContent(13, ChildContent);
            builder.CloseElement();
        }
    }
}
