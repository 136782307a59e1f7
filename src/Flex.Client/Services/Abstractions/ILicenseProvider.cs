namespace Flex.Client.Services.Abstractions;

/// <summary>
/// The server's licences by type; see <see cref="LicenseProvider"/>.
/// </summary>
public interface ILicenseProvider
{
    Task<TLicense?> Retrieve<TLicense>() where TLicense : global::Flex.Common.License.License, new();
}
