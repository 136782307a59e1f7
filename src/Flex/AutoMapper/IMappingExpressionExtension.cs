namespace AutoMapper;

public static class IMappingExpressionExtension
{
    /// <summary>
    /// A null source member leaves the destination member as it is, so a partial object updates only
    /// what it carries.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreNullValues<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> self, bool ignore = true)
    {
        if (ignore)
        {
            self.ForAllMembers(p => p.Condition((source, destination, sourceMember) => sourceMember != null));
        }

        return self;
    }
}
