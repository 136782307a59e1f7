/*
 * Marks classes as data templates and finds them by name and category. Find walks this assembly's
 * types, read once when the class initializes, collects each matching attribute, and sorts the
 * results by Order, which defaults to 1.
 */
namespace Flex.Client.Components.Templates;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class DataTemplateAttribute : Attribute
{
    private static readonly Type[] AssemblyTypes = typeof(DataTemplateAttribute).Assembly.GetTypes();

    public DataTemplateAttribute() { }

    public DataTemplateAttribute(string name)
    {
        Name = name;
    }

    public DataTemplateAttribute(int order)
    {
        Order = order;
    }

    public DataTemplateAttribute(string name, int order)
    {
        Name = name;
        Order = order;
    }

    public string? Name { get; set; }

    public int Order { get; set; } = 1;

    public Type? Component { get; set; }

    public string? Category { get; set; }

    public static IEnumerable<DataTemplateAttribute> Find(string? name = null, string? category = null)
    {
        List<DataTemplateAttribute> found = new List<DataTemplateAttribute>();
        foreach (var t in AssemblyTypes)
        {
            // Attributes inherited from base classes are included, and a class may carry several
            // of them.
            if ((t.GetCustomAttributes(typeof(DataTemplateAttribute), inherit: true) is DataTemplateAttribute[] array))
            {
                foreach (var a in array)
                {
                    // With neither filter, every attribute matches.
                    if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(category))
                    {
                        found.Add(a);
                    }
                    else
                    {
                        // An attribute matches when the name matches and either side lacks a
                        // category, when the category matches and either side lacks a name, or
                        // when both match. Because string.Equals treats two nulls as equal, an
                        // attribute with neither Name nor Category matches a query for category
                        // "X" alone through this first test.
                        if (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(a.Category))
                            {
                                found.Add(a);
                                continue;
                            }
                        }
                        if (string.Equals(a.Category, category, StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(a.Name))
                            {
                                found.Add(a);
                                continue;
                            }
                        }
                        if (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Category, category, StringComparison.OrdinalIgnoreCase))
                        {
                            found.Add(a);
                        }
                    }
                }
            }
        }
        // OrderBy is stable, so attributes with equal Order keep the assembly's type order.
        return found.OrderBy(p => p.Order);
    }
}
