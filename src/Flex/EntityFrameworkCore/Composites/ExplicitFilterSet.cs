namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of SELECT dbo.FlexV2_OperatorExplicitFilterSet(profile) / dbo.FlexV2_TenantExplicitFilterSet(profile)
/// AS IsSet: whether the profile has its own list of controllers / tenants to filter by.
/// </summary>
public class ExplicitFilterSet
{
    public virtual bool? IsSet { get; set; }
}
