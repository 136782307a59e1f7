/*
 * An input tag helper that first renders the element like the standard input helper, then removes
 * the attribute named by asp-exclude.
 */
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.Identity.UI;

[HtmlTargetElement("input", Attributes = "asp-exclude", TagStructure = TagStructure.WithoutEndTag)]
public class ExcludeIdTagHelper : InputTagHelper
{
    [HtmlAttributeName("asp-exclude")]
    public string Tag { get; set; }
    /// <summary>
    /// The high Order value makes it run after lower-ordered helpers, so it sees the attributes
    /// they added.
    /// </summary>
    public override int Order => 9999;

    public ExcludeIdTagHelper(Microsoft.AspNetCore.Mvc.ViewFeatures.IHtmlGenerator generator) : base(generator)
    {
    }

    public override async Task ProcessAsync(TagHelperContext context, TagHelperOutput output)
    {
        await base.ProcessAsync(context, output);

        if (string.IsNullOrEmpty(Tag)) return;

        // Names match case-insensitively, and only the first matching attribute is removed.
        var attribute = output.Attributes.FirstOrDefault(p => string.Equals(p.Name, Tag, StringComparison.OrdinalIgnoreCase));

        if (attribute is not null)
            output.Attributes.Remove(attribute);
    }
}
