/*
 * Builds a scoped provider from AddFlexLocalization and checks both localizers against the shipped
 * resources. It checks a known message, named values filled into Liquid templates, an unknown key,
 * and that each Localize member has a text.
 */
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace Flex.Tests;

public class LocalizationTests
{
	static IServiceProvider Services() =>
		new ServiceCollection().AddFlexLocalization().BuildServiceProvider(validateScopes: true).CreateScope().ServiceProvider;

	[Fact]
	public void SharedLocalizer_ReadsTheShippedResource()
	{
		var text = Services().GetRequiredService<IStringLocalizer>()[Localize.StoreOperationFailed.AsString()];

		Assert.False(text.ResourceNotFound);
		Assert.Equal("The operation failed.", text.Value);
	}

	[Fact]
	public void LiquidLocalizer_FillsNamedValues_LocalizingEnumValues()
	{
		var liquid = Services().GetRequiredService<ILiquidStringLocalizer>();

		// The lambda parameter names are the template's value names; enum values such as
		// Localize.Door are localized as well before being filled in.
		Assert.Equal("Not found: door 7.", liquid[Localize.Record_Not_Found, recordType => Localize.Door, recordId => 7].Value);
		Assert.Equal("SQL error during read: boom",
			liquid[Localize.SqlExceptionDuringOperation, operation => Localize.Read, exception => new InvalidOperationException("boom")].Value);
	}

	[Fact]
	public void UnknownKey_ComesBackAsTheKey()
	{
		var text = Services().GetRequiredService<ILiquidStringLocalizer>()["NoSuchKey", recordType => Localize.Door];

		Assert.True(text.ResourceNotFound);
		Assert.Equal("NoSuchKey", text.Value);
	}

	[Fact]
	public void EveryLocalizeMember_HasAText()
	{
		var localizer = Services().GetRequiredService<IStringLocalizer>();

		// Each member's AsString key is looked up, and any ResourceNotFound fails the test.
		Assert.DoesNotContain(Enum.GetValues<Localize>(), l => localizer[l.AsString()].ResourceNotFound);
	}
}
