/*
 * Checks that OOFile's DraravanStringEncrypt and DraravanStringDecrypt, under the shipped
 * DefaultPassword, round-trip short and multi-block text and decrypt a stored sample.
 */
using Flex.FileSpecification;
using Xunit;

namespace Flex.Identity.Tests;

/// <summary>
/// The stored form of the operators' passwords, under the key of the shipped settings.
/// </summary>
public class PasswordTests
{
    const string ShippedKey = "flex-sample-file-password";

    /// <summary>
    /// The second case has non-ASCII letters and is longer than one 16-byte block.
    /// </summary>
    [Theory]
    [InlineData("Flex-Sample-1")]
    [InlineData("a pässwörd longer than one cipher block of sixteen bytes")]
    public void EncryptedTextDecryptsToItself(string text)
    {
        // DefaultPassword is static, so each test sets it itself rather than relying on the order
        // in which tests run.
        OOFile.DefaultPassword = ShippedKey;
        var stored = OOFile.DraravanStringEncrypt(text);

        Assert.NotEqual(text, stored);
        Assert.Equal(text, OOFile.DraravanStringDecrypt(stored));
    }

    [Fact]
    public void TheReadmesSampleOperatorPasswordDecrypts()
    {
        OOFile.DefaultPassword = ShippedKey;

        Assert.Equal("Flex-Sample-1", OOFile.DraravanStringDecrypt("dA3yE3Mjo+Ju77z4gHiAaA=="));
    }
}
