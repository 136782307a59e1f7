/*
 * String helpers for file naming, slicing, trimming, text cleanup, HTML encoding,
 * named-placeholder formatting and conversion to other types. To<TValue> tries the target type's
 * converter from string, then the string converter to the target. It returns the given default
 * when neither can convert or either throws. The ToX overloads all route through it, and the IsX
 * checks use the same converter lookup through Is<TValue>. SafeFilename checks the real file
 * system, and FileCopy uses it to choose a destination name that does not exist yet.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;

// ReSharper disable CheckNamespace

namespace System;

public static class StringExtension
{
	/// <summary>
	/// Matches any run of whitespace, including tabs and line breaks, so CleanSpaces turns each run
	/// into one space.
	/// </summary>
	private static readonly Regex CollapseSpace = new Regex(@"\s+", RegexOptions.Compiled);

	/// <summary>
	/// Returns the path unchanged when no file exists there. Otherwise it tries "name - Copy.ext",
	/// then "name - Copy (2).ext" up to "(255)".
	/// </summary>
	public static string SafeFilename(this string self)
	{
		if (IO.File.Exists(self))
        {
            string directory = IO.Path.GetDirectoryName(self);
            string fileNameWithoutExt = IO.Path.GetFileNameWithoutExtension(self);
            string ext = IO.Path.GetExtension(self);
            string destFileName = $@"{IO.Path.Combine(directory, fileNameWithoutExt)} - Copy{ext}";

            if (IO.File.Exists(destFileName))
            {
                for (int i = 2; i <= 255; i++)
                {
                    destFileName = $@"{IO.Path.Combine(directory, fileNameWithoutExt)} - Copy ({i}){ext}";
                    if (!IO.File.Exists(destFileName))
                        break;

                    // Reached only when candidate 255 also exists, because the loop breaks on the
                    // first free name.
                    if (i == 255)
                        throw new Exception("Destination file already exists and we are unable to find a suitable filename");
                }
            }

            return destFileName;
        }

        return self;
	}

	public static string IncludeTrailingPathDelimiter(this string self)
	{
		// Null or empty input gives an empty string rather than a lone separator.
		if (string.IsNullOrEmpty(self))
			return string.Empty;

		if (!self.EndsWith(IO.Path.DirectorySeparatorChar.ToString()))
			return self + IO.Path.DirectorySeparatorChar.ToString();

		return self;
	}

	public static string FileCopy(this string source, string destination)
	{
		// The destination is renamed as SafeFilename does, so File.Copy is never asked to
		// overwrite, and the returned path is where the copy was written.
		var destFileName = destination.SafeFilename();
		IO.File.Copy(source, destFileName);
		return destFileName;
	}

	public static string Max(this string self, int maxLength)
	{
		// Null or empty strings come back as they are. Otherwise "abcdef".Max(3) gives "abc".
		if (self.IsEmpty() || self.Length <= maxLength)
			return self;

		return self[..maxLength];
	}

	public static bool StartsWithAny(this string self, params string[] values)
	{
		// An empty values array gives false.
		return values.Any(s => self.StartsWith(s));
	}

	public static IEnumerable<string> ReadLines(this string s)
	{
		using var sr = new IO.StringReader(s);
		// Lines may end in \r\n, \r or \n. A trailing newline adds no empty final line.
		while (sr.ReadLine() is { } line)
			yield return line;
	}

	public static string NullSafe(this string target)
	{
		// The cast selects the object overload, so null becomes "[NULL]" and any other string
		// comes back unchanged.
		return ((object)target).NullSafe().ToString();
	}

	public static object NullSafe(this object target)
	{
		return target ?? "[NULL]";
	}

	public static string FirstCharToUpper(this string input)
	{
		// An empty string throws because First() needs a character; "hello" becomes "Hello".
		return input.First().ToString().ToUpper() + String.Join("", input.Skip(1));
	}

	public static string Inject(this string format, params object[] formattingArgs)
	{
		return string.Format(format, formattingArgs);
	}

	public static string Replace(this string text, int index, int length, string replacement)
	{
		// Example: "abcdef".Replace(1, 2, "XY") removes "bc" at index 1 and inserts "XY" there,
		// giving "aXYdef".
		text = text.Remove(index, length);
		return text.Insert(index, replacement);
	}

	public static string RemoveAccent(this string text)
	{
		// Decomposition splits accented letters into a base letter plus combining marks, which the
		// loop drops. For example, é becomes e, and the result is recomposed afterwards.
		var normalizedString = text.Normalize(NormalizationForm.FormD);
		var stringBuilder = new StringBuilder();

		foreach (var c in normalizedString)
		{
			var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
			if (unicodeCategory != UnicodeCategory.NonSpacingMark)
			{
				stringBuilder.Append(c);
			}
		}

		return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
	}

	public static string RightOf(this string text, string rightOfThisValue)
	{
		string result = string.Empty;

		var index = text.IndexOf(rightOfThisValue, StringComparison.Ordinal);
		if (index != -1)
		{
			// Takes the text after the first ordinal match, e.g. "key=value".RightOf("=") is
			// "value". No match gives an empty string.
			result = text.Substring(index + rightOfThisValue.Length);
		}

		return result;
	}

	public static string RightOfRightmostOf(this string text, char c)
	{
		string result = string.Empty;

		var index = text.LastIndexOf(c);
		if (index != -1)
		{
			// Example: "a.b.c" with '.' gives "c"; no match gives an empty string.
			result = text.Substring(index + 1);
		}

		return result;
	}

	public static string TrimEnd(this string text, string postfix)
	{
		// Only one postfix is removed: "aa.txt.txt".TrimEnd(".txt") gives "aa.txt".
		if (text.EndsWith(postfix))
		{
			text = text.Substring(0, text.Length - postfix.Length);
		}
		return text;
	}

	public static string CleanSpaces(this string text)
	{
		return CollapseSpace.Replace(text, " ").Trim();
	}

	public static bool IsNullOrWhiteSpace(this string text)
	{
		return string.IsNullOrWhiteSpace(text);
	}

	public static bool IsNotNullOrWhiteSpace(this string text)
	{
		return !string.IsNullOrWhiteSpace(text);
	}

	public static bool ContainsIgnoreCase(this string text, string contains)
	{
		return text.IndexOf(contains, StringComparison.InvariantCultureIgnoreCase) > -1;
	}

	public static string WrapInQuotes(this string text)
	{
		// Only strings containing a space are wrapped in quotes.
		if (!text.Contains(" "))
			return text;

		return $"\"{text}\"";
	}

	public static string Format(this string self, params Expression<Func<string, object>>[] args)
	{
		// Each lambda's parameter name becomes the placeholder, and its body is called with that
		// name. Example: "Hi {name}".Format(name => user) puts user's text where "{name}" stands,
		// and a null result becomes empty. Two lambdas with the same parameter name make
		// ToDictionary throw.
		var parameters = args.ToDictionary(p => "{" + p.Parameters[0].Name + "}", p => p.Compile().Invoke(p.Parameters[0].Name));

		StringBuilder formattedText = new StringBuilder(self);

		foreach (KeyValuePair<string, object> currentParameter in parameters)
			formattedText.Replace(currentParameter.Key, currentParameter.Value?.ToString() ?? "");

		return formattedText.ToString();
	}

	public static string HtmlEncodeAndReplaceLineBreaks(this string self)
	{
		if (string.IsNullOrEmpty(self))
			return string.Empty;

		// CRLF is split first so it yields one break, not two, then lone CR or LF are split. Lines
		// are encoded before joining, so the inserted <br /> tags stay unescaped.
		var parts = self.Split(new[] { "\r\n" }, StringSplitOptions.None).SelectMany(s => s.Split(new[] { '\r', '\n' }, StringSplitOptions.None));

		IEnumerable<string> encodedParts = parts.Select(new Func<string, string>(HtmlEncoder.Default.Encode));
		return string.Join("<br />" + Environment.NewLine, encodedParts);
	}

	public static TValue To<TValue>(this string self, TValue defaultValue)
	{
		TValue result;

		try
		{
			// The first route asks the target type's converter to parse the string, so "42"
			// becomes the int 42.
			var conv = ComponentModel.TypeDescriptor.GetConverter(typeof(TValue));
			if (conv.CanConvertFrom(typeof(string)))
			{
				result = (TValue)conv.ConvertFrom(self);
			}
			else
			{
				conv = ComponentModel.TypeDescriptor.GetConverter(typeof(string));
				if (!conv.CanConvertTo(typeof(TValue)))
				{
					return defaultValue;
				}

				result = (TValue)conv.ConvertTo(self, typeof(TValue));
			}
		}
		catch (Exception)
		{
			// A failed parse, such as "abc" to int, yields the default instead of throwing.
			return defaultValue;
		}

		return result;
	}

	public static TValue To<TValue>(this string self)
	{
		// The default is 0, false or null, so "x".ToInt() and "0".ToInt() both give 0.
		return To(self, default(TValue));
	}

	public static bool ToBool(this string self)
	{
		return self.To(false);
	}

	public static bool ToBool(this string self, bool defaultValue)
	{
		return self.To(defaultValue);
	}

	public static DateTime ToDateTime(this string self)
	{
		return self.To<DateTime>();
	}

	public static DateTime ToDateTime(this string self, DateTime defaultValue)
	{
		return self.To(defaultValue);
	}

	public static decimal ToDecimal(this string self)
	{
		return self.To<decimal>();
	}

	public static decimal ToDecimal(this string self, decimal defaultValue)
	{
		return self.To(defaultValue);
	}

	public static float ToFloat(this string self)
	{
		return self.To<float>();
	}

	public static float ToFloat(this string self, float defaultValue)
	{
		return self.To(defaultValue);
	}

	public static int ToInt(this string self)
	{
		return self.To<int>();
	}

	public static int ToInt(this string self, int defaultValue)
	{
		return self.To(defaultValue);
	}

	public static bool Is<TValue>(this string self)
	{
		var converter = ComponentModel.TypeDescriptor.GetConverter(typeof(TValue));

		// Only the target type's converter counts here, unlike To, which also tries the string
		// converter's ConvertTo.
		return converter != null && converter.CanConvertFrom(typeof(string)) && converter.IsValid(self);
	}

	public static bool IsBool(this string self)
	{
		return self.Is<bool>();
	}

	public static bool IsDateTime(this string self)
	{
		return self.Is<DateTime>();
	}

	public static bool IsDecimal(this string value)
	{
		return value.Is<decimal>();
	}

	public static bool IsEmpty(this string value)
	{
		return string.IsNullOrEmpty(value);
	}

	public static bool IsFloat(this string value)
	{
		return value.Is<float>();
	}

	public static bool IsInt(this string value)
	{
		return value.Is<int>();
	}
}
