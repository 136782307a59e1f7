/*
 * Razor tag helper that decides whether any element carrying a has-permission attribute is
 * rendered. It looks up the named right in the operator rights store, which it reaches through the
 * HTTP context accessor. The has-permission-inverted flag flips the test, so content can be shown
 * only to users who lack the right.
 */
using Flex.Privileges;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace Flex.Authorization
{
    [HtmlTargetElement("*", Attributes = "has-permission")]
    public class HasPermissionTagHelper : TagHelper
    {
        #region Constructor

        public HasPermissionTagHelper(IHttpContextAccessor context) =>
            _context = context;

        #endregion

        #region Privates

        private readonly IHttpContextAccessor _context;

        #endregion

        #region Models

        [HtmlAttributeName("has-permission")]
        public UserRights UserRight { get; set; }

        [HtmlAttributeName("has-permission-inverted")]
        public bool Inverted { get; set; }

        #endregion

        #region TagHelper

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            var detail = _context.GetOperatorRightsStore()[UserRight];

            // Output is kept only when HasPermission() differs from Inverted. A granted right that
            // is not inverted renders, and a denied right that is inverted renders. In the other
            // two cases the element and its content are suppressed.
            if (detail.HasPermission() && Inverted)
            {
                output.SuppressOutput();
            }
            else if (!detail.HasPermission() && !Inverted)
            {
                output.SuppressOutput();
            }

            base.Process(context, output);
        }
        #endregion
    }
}
