// Stand-in for System.Linq.DynamicLinq (not served here): hands the text on to System.Linq.Dynamic.Core and
// rewrites a data object's members into the entity expressions that AutoMapper's type map reads them from.
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Reflection;
using AutoMapper;
using AutoMapper.Internal;

namespace System.Linq.DynamicLinq
{
    public static class DynamicLinqExtensions
    {
        /// <summary>Filters the entities by a condition written against the members of <typeparamref name="TDto"/>.</summary>
        public static IQueryable<TEntity> Where<TEntity, TDto>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string where)
        {
            var dtoLambda = DynamicExpressionParser.ParseLambda(typeof(TDto), typeof(bool), where);
            return Queryable.Where(source, (Expression<Func<TEntity, bool>>)ToEntity<TEntity>(configuration, typeof(TDto), dtoLambda));
        }

        /// <summary>Orders the entities by a list such as "LastName desc, FirstName" of <typeparamref name="TDto"/>'s members.</summary>
        public static IQueryable<TEntity> OrderBy<TEntity, TDto>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string orderBy)
        {
            var first = true;
            foreach (var clause in orderBy.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = clause.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var descending = parts.Length > 1 && parts[^1].StartsWith("desc", StringComparison.OrdinalIgnoreCase);
                var text = parts.Length > 1 && (descending || parts[^1].StartsWith("asc", StringComparison.OrdinalIgnoreCase))
                    ? string.Join(' ', parts[..^1])
                    : clause;
                var key = ToEntity<TEntity>(configuration, typeof(TDto), DynamicExpressionParser.ParseLambda(typeof(TDto), null, text));
                var method = (first ? "OrderBy" : "ThenBy") + (descending ? "Descending" : string.Empty);
                source = source.Provider.CreateQuery<TEntity>(Expression.Call(typeof(Queryable), method,
                    new[] { typeof(TEntity), key.ReturnType }, source.Expression, Expression.Quote(key)));
                first = false;
            }
            return source;
        }

        /// <summary>Filters by a condition of <typeparamref name="TDto"/>'s members when there is one.</summary>
        public static IQueryable<TEntity> LinqWhere<TEntity>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string where) =>
            string.IsNullOrWhiteSpace(where) ? source : source.Where(configuration, where);

        /// <summary>Filters by a condition written against the members of the entity itself.</summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> source, string where, params object[] args) =>
            DynamicQueryableExtensions.Where(source, where, args);

        /// <summary>Orders by a list written against the members of the entity itself.</summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string orderBy, params object[] args) =>
            DynamicQueryableExtensions.OrderBy(source, orderBy, args);

        /// <summary>
        /// Filters the entities by a condition written against the data object that the configuration maps them to;
        /// an empty condition leaves the query as it is.
        /// </summary>
        public static IQueryable<TEntity> ApplyRequestFiltering<TEntity>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string where) =>
            string.IsNullOrWhiteSpace(where) ? source : source.Where(configuration, where);

        /// <summary>Filters by a condition written against the one data object that the configuration maps the entity to.</summary>
        public static IQueryable<TEntity> Where<TEntity>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string where)
        {
            var dtoType = DataObjectOf<TEntity>(configuration);
            var dtoLambda = DynamicExpressionParser.ParseLambda(dtoType, typeof(bool), where);
            return Queryable.Where(source, (Expression<Func<TEntity, bool>>)ToEntity<TEntity>(configuration, dtoType, dtoLambda));
        }

        /// <summary>Orders by a list written against the one data object that the configuration maps the entity to.</summary>
        public static IQueryable<TEntity> OrderBy<TEntity>(this IQueryable<TEntity> source, IConfigurationProvider configuration, string orderBy) =>
            (IQueryable<TEntity>)typeof(DynamicLinqExtensions).GetMethods()
                .Single(p => p.Name == nameof(OrderBy) && p.GetGenericArguments().Length == 2)
                .MakeGenericMethod(typeof(TEntity), DataObjectOf<TEntity>(configuration))
                .Invoke(null, new object[] { source, configuration, orderBy });

        private static Type DataObjectOf<TEntity>(IConfigurationProvider configuration)
        {
            var maps = configuration.Internal().GetAllTypeMaps()
                .Where(p => p.SourceType == typeof(TEntity) && !p.DestinationType.IsAssignableTo(typeof(Collections.IEnumerable))).ToList();
            if (maps.Count != 1)
                throw new InvalidOperationException($"{typeof(TEntity).Name} is mapped to {maps.Count} data objects; the filter needs one.");
            return maps[0].DestinationType;
        }

        private static LambdaExpression ToEntity<TEntity>(IConfigurationProvider configuration, Type dtoType, LambdaExpression dtoLambda)
        {
            var entity = Expression.Parameter(typeof(TEntity), "p");
            var body = new MemberMapVisitor(configuration.Internal(), dtoLambda.Parameters[0], entity, dtoType).Visit(dtoLambda.Body);
            return Expression.Lambda(body, entity);
        }

        /// <summary>
        /// Replaces each member read on the data object (also through nested mapped objects) by the source expression
        /// of its property map: the MapFrom expression, or the chain of source members found by convention.
        /// </summary>
        private sealed class MemberMapVisitor : ExpressionVisitor
        {
            private readonly IGlobalConfiguration _configuration;
            private readonly ParameterExpression _dto;
            private readonly ParameterExpression _entity;
            private readonly Type _dtoType;

            public MemberMapVisitor(IGlobalConfiguration configuration, ParameterExpression dto, ParameterExpression entity, Type dtoType)
            {
                _configuration = configuration;
                _dto = dto;
                _entity = entity;
                _dtoType = dtoType;
            }

            protected override Expression VisitParameter(ParameterExpression node) =>
                node == _dto ? throw new NotSupportedException($"The whole {_dtoType.Name} can't be used in a filter.") : node;

            protected override Expression VisitMember(MemberExpression node)
            {
                var mapped = Map(node);
                return mapped ?? base.VisitMember(node);
            }

            /// <summary>The entity expression of a member path that starts at the data object, else null.</summary>
            private Expression Map(MemberExpression node)
            {
                Expression source;
                Type sourceDtoType;
                if (node.Expression == _dto)
                {
                    source = _entity;
                    sourceDtoType = _dtoType;
                }
                else if (node.Expression is MemberExpression inner && Map(inner) is { } innerSource)
                {
                    source = innerSource;
                    sourceDtoType = inner.Type;
                }
                else
                {
                    return null;
                }

                var typeMap = _configuration.ResolveTypeMap(source.Type, sourceDtoType);
                if (typeMap == null)
                {
                    // A member of a value that is no mapped object, such as a string's Length.
                    return Expression.MakeMemberAccess(Convert(source, sourceDtoType), node.Member);
                }

                var propertyMap = typeMap.PropertyMaps.FirstOrDefault(p => p.DestinationName == node.Member.Name && !p.Ignored);
                Expression result;
                if (propertyMap?.CustomMapExpression is { } mapFrom)
                {
                    result = new ParameterVisitor(mapFrom.Parameters[0], source).Visit(mapFrom.Body);
                }
                else if (propertyMap?.SourceMembers is { Length: > 0 } members)
                {
                    result = members.Aggregate(source, Expression.MakeMemberAccess);
                }
                else
                {
                    throw new NotSupportedException($"{sourceDtoType.Name}.{node.Member.Name} has no source in {source.Type.Name} to filter or order by.");
                }

                return _configuration.ResolveTypeMap(result.Type, node.Type) != null ? result : Convert(result, node.Type);
            }

            private static Expression Convert(Expression expression, Type type) =>
                expression.Type == type ? expression : Expression.Convert(expression, type);
        }

        private sealed class ParameterVisitor : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            private readonly Expression _replacement;

            public ParameterVisitor(ParameterExpression parameter, Expression replacement)
            {
                _parameter = parameter;
                _replacement = replacement;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _parameter ? _replacement : node;
        }
    }
}
