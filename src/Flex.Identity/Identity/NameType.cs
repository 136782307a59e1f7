namespace Flex.Identity;

/// <summary>
/// What the Name of the signing certificate settings gives: a .pfx file (opened with the
/// Password), or the thumbprint or subject name of a certificate in the store at Location.
/// </summary>
public enum NameType
{
    File,
    Thumbprint,
    SubjectName
}
