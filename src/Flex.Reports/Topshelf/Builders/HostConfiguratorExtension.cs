/*
 * Picks the Windows account the service runs under. RunWithInstallCredentials reads a stored
 * username and password from setup registry values and decrypts them. It uses them only when both
 * are non-empty and ValidateCredentials accepts them. In every other case, including any
 * exception, it falls back to the local system account. ValidateCredentials checks the pair either
 * against local authentication or against a named machine's accounts.
 */
namespace Topshelf.Builders
{
    using System;
    using System.DirectoryServices.AccountManagement;
    using System.Runtime.Versioning;

    using Flex;
    using Flex.Common;
    using Flex.Common.Native;
    using Flex.FileSpecification;

    using Topshelf.HostConfigurators;

    /// <summary>
    /// Topshelf's HostConfigurator extension helpers.
    /// </summary>
    public static class HostConfiguratorExtension
    {
        /// <summary>
        /// Sets the account to use for running the actual service.
        /// </summary>
        /// <param name="configurator">The host configurator.</param>
        /// <returns>The host configurator.</returns>
        public static HostConfigurator RunWithInstallCredentials(this HostConfigurator configurator)
        {
            // A null configurator throws before the try block, so it is not absorbed by the
            // fallback.
            if (configurator is null)
            {
                throw new ArgumentNullException(nameof(configurator));
            }

            try
            {
                // An absent value reads as an empty string, which leads to the local system
                // account.
                string username = DRARAVANFusion.SetupRegValue("Inno Setup CodeFile: Start", string.Empty);
                string password = DRARAVANFusion.SetupRegValue("Inno Setup CodeFile: End", string.Empty);

                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    username = username.DelphiStringDecrypt();
                    password = password.DelphiStringDecrypt();

                    // The values are checked again after decryption, since a non-empty stored
                    // value can decrypt to empty.
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) &&
                        ValidateCredentials(username, password))
                    {
                        configurator.RunAs(username, password);
                    }
                    else
                    {
                        configurator.RunAsLocalSystem();
                    }
                }
                else
                {
                    configurator.RunAsLocalSystem();
                }
            }
            catch (Exception)
            {
                configurator.RunAsLocalSystem();
            }

            return configurator;
        }

        [SupportedOSPlatform("windows")]
        private static bool ValidateCredentials(string username, string password)
        {
            try
            {
                string machine = string.Empty;
                string[] segments = username.Split('\\');

                if (segments.Length == 2)
                {
                    if (segments[0] != ".")
                    {
                        machine = segments[0];
                    }

                    username = segments[1];
                }

                if (string.IsNullOrEmpty(machine))
                {
                    return Win32Authentication.AuthenticateUser(username, password, false);
                }

                // Any failure here, such as an unreachable machine, is caught and returns false,
                // which selects the local system account.
                PrincipalContext context = new PrincipalContext(ContextType.Machine, machine);
                return context.ValidateCredentials(username, password);
            }
            catch
            {
                return false;
            }
        }
    }
}
