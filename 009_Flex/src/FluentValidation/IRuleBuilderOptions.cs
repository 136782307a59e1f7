namespace FluentValidation;

public static class IRuleBuilderOptions
{
	public static IRuleBuilderOptions<T, TProperty> WhenNotNull<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
	{
		return rule.Configure(config =>
		{
			config.ApplyCondition(context => context != null, applyConditionTo);
		});
	}

	/// <summary>
	/// The condition tests the object being validated, not the property value, so these validators
	/// run only when that object is a non-empty string.
	/// </summary>
	public static IRuleBuilderOptions<T, TProperty> UnlessIsNullOrEmpty<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
	{
		return rule.Configure(config =>
		{
			config.ApplyCondition(context => context.InstanceToValidate is string text && !string.IsNullOrEmpty(text), applyConditionTo);
		});
	}
}
