namespace Argus.Remediation.Model;

/// <summary>Kind of LDAP attribute modification.</summary>
public enum ChangeOperation
{
    /// <summary>Add values to the attribute.</summary>
    Add,

    /// <summary>Delete values, or the whole attribute when no values are given.</summary>
    Delete,

    /// <summary>Replace the attribute's values.</summary>
    Replace
}
