/*
 * Extends FluentValidation string rules with AnsiValidator and UrlValidator checks, each attached
 * through SetValidator so it chains in a rule like a built-in validator.
 */
using Flex.Client.Extensions.Validators;
using Flex.Common.Validation.Validators;

namespace FluentValidation;

public static class CustomValidatorExtensions
{
	public static IRuleBuilderOptions<T, string> AnsiCharacters<T>(this IRuleBuilder<T, string> ruleBuilder)
	{
		return ruleBuilder.SetValidator(new AnsiValidator<T, string>());
	}

	public static IRuleBuilderOptions<T, string> IsUrl<T>(this IRuleBuilder<T, string> ruleBuilder)
	{
		return ruleBuilder.SetValidator(new UrlValidator<T, string>());
	}

	/// <summary>
	/// A call with no protocols binds to the parameterless overload above, not to this one with an
	/// empty array.
	/// </summary>
	public static IRuleBuilderOptions<T, string> IsUrl<T>(this IRuleBuilder<T, string> ruleBuilder, params string[] allowedProtocols)
	{
		return ruleBuilder.SetValidator(new UrlValidator<T, string>(allowedProtocols));
	}
}
