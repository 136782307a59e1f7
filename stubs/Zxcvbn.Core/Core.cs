// Stand-in for Zxcvbn.Core of newer zxcvbn-core versions (not served here): the served 1.1.17
// package scores the password; the feedback is made from the weakest part it found.
namespace Zxcvbn
{
    public static class Core
    {
        public class Feedback
        {
            public string Warning { get; set; } = string.Empty;
            public IList<string> Suggestions { get; set; } = new List<string>();
        }

        public class Evaluation
        {
            public int Score { get; set; }
            public Feedback Feedback { get; set; } = new();
        }

        public static Evaluation EvaluatePassword(string password, IEnumerable<string> userInputs = null)
        {
            var result = Zxcvbn.MatchPassword(password ?? string.Empty, userInputs);
            var evaluation = new Evaluation { Score = result.Score };
            if (result.Score >= 3) return evaluation;

            // This stub builds feedback from the lowest-entropy match, whereas zxcvbn builds it
            // from the longest match in the sequence.
            var weakest = result.MatchSequence?.OrderBy(p => p.Entropy).FirstOrDefault();
            evaluation.Feedback.Warning = weakest?.Pattern switch
            {
                "dictionary" => "This is similar to a commonly used password or word.",
                "repeat" => "Repeated characters are easy to guess.",
                "sequence" => "Sequences like abc or 6543 are easy to guess.",
                "spatial" => "Straight rows or patterns of keys are easy to guess.",
                "date" => "Dates are often easy to guess.",
                "digits" or "year" => "Numbers and years are easy to guess.",
                _ => password?.Length < 8 ? "This password is short." : string.Empty
            };
            evaluation.Feedback.Suggestions.Add("Add another word or two. Uncommon words are better.");
            if (password?.Any(char.IsUpper) != true || password.All(char.IsLetterOrDigit))
                evaluation.Feedback.Suggestions.Add("Mix upper case letters, digits and symbols.");
            return evaluation;
        }
    }
}
