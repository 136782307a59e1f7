using System.Linq.Expressions;
using Microsoft.Extensions.Localization;

namespace Flex.Liquid;

public interface ILiquidTemplateRender
{
    /// <summary>
    /// Renders the text of template as a Liquid template; each expression gives one value, named by
    /// its parameter (recordType => Localize.Door gives {{ recordType }}).
    /// </summary>
    string Parse(LocalizedString template, params Expression<Func<string, object>>[] args);
}
