// Stand-in for BlazorStrap 1.x (not served here): the base of the components, one HTML element each.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorStrap
{
    public abstract class BootstrapComponent : ComponentBase
    {
        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> UnknownParameters { get; set; }

        [Parameter] public string Class { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected virtual string Tag => "div";

        protected abstract string Classes { get; }

        /// <summary>Attributes of the element beside class and the unmatched ones.</summary>
        protected virtual void AddAttributes(RenderTreeBuilder builder) { }

        protected virtual void AddContent(RenderTreeBuilder builder) => builder.AddContent(10, ChildContent);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, Tag);
            builder.AddMultipleAttributes(1, UnknownParameters);
            var classes = EnumExtensions.Join(Classes, Class);
            if (classes.Length > 0) builder.AddAttribute(2, "class", classes);
            AddAttributes(builder);
            AddContent(builder);
            builder.CloseElement();
        }
    }
}
