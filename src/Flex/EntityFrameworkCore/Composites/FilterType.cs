namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_FilterTypes(profile): a cardholder/credential type id
/// and whether the profile may see cardholders and credentials of that type.
/// </summary>
public class FilterType
{
    public virtual int? Id { get; set; }

    public virtual bool Cardholder { get; set; }

    public virtual bool Credential { get; set; }
}
