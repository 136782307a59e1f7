namespace Flex.EntityFrameworkCore;

/// <summary>
/// The kinds of route definitions (RouteDefinitions.FilterType) by which hardware is filtered: routes
/// assigned to operator profiles, routes owned by a profile, and routes of a tenant.
/// </summary>
public enum RouteFilterType
{
    Explicit = 0,
    Operator = 1,
    Tenant = 2
}
