using System;

namespace Flex.Common
{
    public static class DelphiStringExtension
    {
        /// <summary>
        /// The installer's encoding of the service account that it saves in the registry. Its
        /// scheme is hidden in the original code and is not rebuilt here: the callers catch this
        /// and run the service as LocalSystem.
        /// </summary>
        public static string DelphiStringDecrypt(this string value)
        {
            throw new NotSupportedException("The installer's string decryption is not available in this build.");
        }
    }
}
