using Fluid;

namespace Flex.Liquid.Filters;

/// <summary>
/// A set of filters that templates can call by name.
/// </summary>
public interface ILiquidFilter
{
    void AddFilter(FilterCollection filters);
}
