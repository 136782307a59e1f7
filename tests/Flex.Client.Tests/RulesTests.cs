/*
 * Tests the rules behind the client's forms. CardholderValidation is run on cardholders with
 * various names and email addresses, with an overlong first name and with a zero TenantId.
 * CredentialValidation is run on activation and expiration dates. Credential's edit tracking is
 * checked through BeginEdit, CancelEdit and the Track switch.
 */
extern alias client;
using client::Flex.ChangeTracking;
using client::Flex.Client.DataObjects.CardholderDetails;
using client::Flex.Client.DataObjects.Validation;
using Xunit;

namespace Flex.Client.Tests;

/// <summary>The rules of the client's forms: what the validators let through, and edit tracking.</summary>
public class RulesTests
{
    /// <summary>
    /// Null and empty fields pass, a well-formed address passes and a malformed one fails. A Latin
    /// name with an umlaut passes and a Cyrillic name fails.
    /// </summary>
    [Theory]
    [InlineData(null, null, true)]
    [InlineData("", "", true)]
    [InlineData("Doe", "jane.doe@example.org", true)]
    [InlineData("Doe", "not an address", false)]
    [InlineData("D\u00f6e", null, true)]
    [InlineData("\u0414\u043e\u0435", null, false)]
    public void CardholderFieldsAreCheckedOnlyWhenFilledIn(string lastName, string email, bool valid)
    {
        // The add form starts from Cardholder.Create().
        var cardholder = Cardholder.Create();
        cardholder.LastName = lastName;
        cardholder.Email = email;
        var result = new CardholderValidation().Validate(cardholder);

        Assert.Equal(valid, result.IsValid);
    }

    [Fact]
    public void LongFieldsAreRefused()
    {
        var result = new CardholderValidation().Validate(new Cardholder { FirstName = new string('a', 101), TenantId = 0 });

        // The errors are sorted so the order of the rules does not matter. A second error on
        // either property would also fail the comparison.
        Assert.Equal(new[] { "FirstName", "TenantId" }, result.Errors.Select(p => p.PropertyName).OrderBy(p => p));
    }

    /// <summary>
    /// Day 1 to day 2 is in order and passes. Day 2 to day 1 fails, and no expiration at all
    /// passes.
    /// </summary>
    [Theory]
    [InlineData(1, 2, true)]
    [InlineData(2, 1, false)]
    [InlineData(2, null, true)]
    public void ACredentialIsActiveBeforeItExpires(int? activationDay, int? expirationDay, bool valid)
    {
        var credential = new Credential
        {
            Activation = activationDay.HasValue ? new DateTime(2024, 1, activationDay.Value) : null,
            Expiration = expirationDay.HasValue ? new DateTime(2024, 1, expirationDay.Value) : null
        };

        Assert.Equal(valid, new CredentialValidation().Validate(credential).IsValid);
    }

    [Fact]
    public void EditsAreTrackedAndCancelled()
    {
        var credential = new Credential { PinCode = "1234", VacationDuration = -1 };
        // Tracking is switched on before BeginEdit so that BeginEdit starts from the values given
        // here.
        credential.Track = true;
        credential.BeginEdit();
        Assert.Equal(EditState.Unchanged, credential.EditState);

        credential.PinCode = "9999";
        credential.VacationEnabled = true;
        Assert.Equal(EditState.Modified, credential.EditState);

        // CancelEdit restores both edited properties and returns the state to Unchanged.
        credential.CancelEdit();
        Assert.Equal("1234", credential.PinCode);
        Assert.False(credential.VacationEnabled);
        Assert.Equal(EditState.Unchanged, credential.EditState);

        // With Track off, a change leaves EditState as it was.
        credential.Track = false;
        credential.PinCode = "0000";
        Assert.Equal(EditState.Unchanged, credential.EditState);
    }
}
