namespace FluentValidation;

public static class IRuleBuilderOptions
{
	public static IRuleBuilderOptions<T, TProperty> WhenNotNull<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
	{
		return rule.Configure(config =>
		{
			config.ApplyCondition(context => config.GetPropertyValue(context.InstanceToValidate) != null, applyConditionTo);
		});
	}

	/// <summary>
	/// The validators run only when the property has a value: not null, and not an empty string.
	/// </summary>
	public static IRuleBuilderOptions<T, TProperty> UnlessIsNullOrEmpty<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
	{
		return rule.Configure(config =>
		{
			config.ApplyCondition(context => config.GetPropertyValue(context.InstanceToValidate) is { } value && value is not "", applyConditionTo);
		});
	}
}
