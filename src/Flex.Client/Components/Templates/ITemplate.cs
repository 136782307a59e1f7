/*
 * Contract for templates that expose a settable, untyped data context object.
 */
namespace Flex.Client.Components.Templates;

public interface ITemplate
{
    public object DataContext { get; set; }
}
