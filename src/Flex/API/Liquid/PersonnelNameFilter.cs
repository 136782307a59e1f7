/*
 * Adds two Liquid filters to a Fluid filter collection, and both format a personnel object's name.
 * Each reads FirstName, MiddleName and LastName by reflection. It shows a part only when that part
 * is non-empty and the current operator's rights store allows reading that field. The middle name
 * also needs a true middle or middleInitial argument. FullName builds "first middle last" and
 * LastNameFirst builds "last, first middle", each dropping whatever parts are hidden.
 */
using System.Linq;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.Liquid.Filters;
using Flex.Privileges;
using Fluid;
using Fluid.Values;

namespace Flex.API.Liquid;

public class PersonnelNameFilter : ILiquidFilter
{
    private readonly IOperatorRightsStore _rightsStore;

    public PersonnelNameFilter(IOperatorRightsStore rightsStore)
    {
        _rightsStore = rightsStore;
    }

    public void AddFilter(FilterCollection filters)
    {
        filters.AddFilter("FullName", FullName);
        filters.AddFilter("LastNameFirst", LastNameFirst);
    }

    /// <summary>
    /// Returns null when the object has no public property of that name or its value is not a
    /// string, and the callers treat that like an empty name.
    /// </summary>
    private string? PropertyValue(object source, string name)
    {
        var sourceType = source.GetType();
        var info = sourceType.GetProperty(name);

        return info?.GetValue(source) as string;
    }

    private ValueTask<FluidValue> FullName(FluidValue input, FilterArguments arguments, TemplateContext context)
    {
        var personnel = input.ToObjectValue();
        // A null object renders as an empty string instead of failing the template.
        if (personnel is null)
        {
            return new StringValue(string.Empty);
        }

        var firstName = PropertyValue(personnel, "FirstName");
        var middleName = PropertyValue(personnel, "MiddleName");
        var lastName = PropertyValue(personnel, "LastName");

        var useFirst = !string.IsNullOrEmpty(firstName) && _rightsStore[UserRights.FirstName].CanRead();
        var useLast = !string.IsNullOrEmpty(lastName) && _rightsStore[UserRights.LastName].CanRead();
        // middleInitial alone is enough to show the middle part; middle is needed only for the
        // full middle name.
        var useMiddle = !string.IsNullOrEmpty(middleName) && _rightsStore[UserRights.MiddleName].CanRead() && (arguments["middle"].ToBooleanValue() || arguments["middleInitial"].ToBooleanValue());
        // With middleInitial true, the middle part is the first character of MiddleName after
        // FirstCharToUpper plus a period, e.g. "Marie" gives "M."; otherwise the whole middle name
        // is used as stored.
        var middle = useMiddle ? arguments["middleInitial"].ToBooleanValue() ? $"{middleName!.FirstCharToUpper().First()}." : middleName : string.Empty;
        // Cases are tried in order: first with last, then first with middle; a first name alone
        // falls through to the default of the second switch.
        switch (useFirst)
        {
            case true when useLast:
                return useMiddle ? new StringValue($"{firstName} {middle} {lastName}") : new StringValue(firstName + " " + lastName);
            case true when useMiddle:
                return new StringValue(firstName + " " + middle);
        }

        switch (useLast)
        {
            case true when useMiddle:
                return new StringValue(middle + " " + lastName);
            default:
                // E.g. only LastName readable gives "Lee", only FirstName gives "Ann", and none
                // gives an empty string.
                return useLast ? new StringValue(lastName!) : new StringValue(useFirst ? firstName! : string.Empty);
        }
    }

    private ValueTask<FluidValue> LastNameFirst(FluidValue input, FilterArguments arguments, TemplateContext context)
    {
        var personnel = input.ToObjectValue();
        if (personnel is null)
        {
            return new StringValue(string.Empty);
        }


        var firstName = PropertyValue(personnel, "FirstName");
        var middleName = PropertyValue(personnel, "MiddleName");
        var lastName = PropertyValue(personnel, "LastName");

        var useFirst = !string.IsNullOrEmpty(firstName) && _rightsStore[UserRights.FirstName].CanRead();
        var useLast = !string.IsNullOrEmpty(lastName) && _rightsStore[UserRights.LastName].CanRead();
        var useMiddle = !string.IsNullOrEmpty(middleName) && _rightsStore[UserRights.MiddleName].CanRead() && (arguments["middle"].ToBooleanValue() || arguments["middleInitial"].ToBooleanValue());
        var middle = useMiddle ? arguments["middleInitial"].ToBooleanValue() ? $"{middleName!.FirstCharToUpper().First()}." : middleName : string.Empty;

        switch (useFirst)
        {
            case true when useLast:
                // E.g. "Ann", "Marie", "Lee" with middleInitial gives "Lee, Ann M.".
                return useMiddle ? new StringValue($"{lastName}, {firstName} {middle}") : new StringValue(lastName + ", " + firstName);
            case true when useMiddle:
                return new StringValue(firstName + " " + middle);
        }

        switch (useLast)
        {
            case true when useMiddle:
                // Without a readable first name, the middle part follows the comma, e.g. "Lee,
                // M.".
                return new StringValue(lastName + ", " + middle);
            default:
                return useLast ? new StringValue(lastName!) : new StringValue(useFirst ? firstName! : string.Empty);
        }
    }
}
