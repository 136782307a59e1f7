// Stand-in for DevExpress.Data's criteria operators: a criteria keeps its text and Parse lists its
// ?Name parameters so that callers can give them values; no criteria is evaluated here.
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        private static readonly Dictionary<string, ICustomFunctionOperator> Functions = new(StringComparer.OrdinalIgnoreCase);

        public static CriteriaOperator Parse(string criteria, out OperandValue[] criteriaParametersList)
        {
            var parameters = Regex.Matches(criteria ?? string.Empty, @"\?(\w+)")
                .Select(p => p.Groups[1].Value)
                .Distinct()
                .Select(p => (OperandValue)new OperandParameter(p))
                .ToArray();

            criteriaParametersList = parameters;
            return new ParsedCriteria(criteria, parameters);
        }

        public static CriteriaOperator And(CriteriaOperator left, CriteriaOperator right) =>
            new GroupOperator(GroupOperatorType.And, new[] { left, right });

        public static void RegisterCustomFunction(ICustomFunctionOperator customFunction) =>
            Functions[customFunction.Name] = customFunction;

        private sealed class ParsedCriteria : CriteriaOperator
        {
            public ParsedCriteria(string text, OperandValue[] parameters)
            {
                Text = text;
                Parameters = parameters;
            }

            public string Text { get; }

            public OperandValue[] Parameters { get; }
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value = null) => Value = value;

        public object Value { get; set; }
    }

    public class OperandParameter : OperandValue
    {
        public OperandParameter(string parameterName, object value = null) : base(value) => ParameterName = parameterName;

        public string ParameterName { get; set; }
    }

    public enum GroupOperatorType
    {
        And,
        Or
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            OperatorType = type;
            Operands = operands.Where(p => p is not null).ToList();
        }

        public GroupOperatorType OperatorType { get; }

        public List<CriteriaOperator> Operands { get; }
    }

    public interface ICustomFunctionOperator
    {
        string Name { get; }

        object Evaluate(params object[] operands);

        Type ResultType(params Type[] operands);
    }
}
