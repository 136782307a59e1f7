/*
 * Toggles for optional token claims; only admin level defaults to enabled.
 */
namespace Flex.Identity.Options;

public class ClaimOptions
{
    public bool IncludeRights { get; set; }
    public bool IncludeProfile { get; set; }
    public bool IncludeAdminLevel { get; set; } = true;
}
