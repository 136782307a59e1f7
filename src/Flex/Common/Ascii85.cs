using System.Text;

namespace Flex.Common
{
    /// <summary>
    /// Ascii85 (base-85) text encoding: every 4 bytes become 5 characters from '!' to 'u', a
    /// group of four zero bytes becomes 'z', and a last short group of n bytes gives n + 1
    /// characters. With EnforceMarks the text is wrapped in "&lt;~" and "~&gt;".
    /// </summary>
    public class Ascii85
    {
        const string PrefixMark = "<~";
        const string SuffixMark = "~>";

        public bool EnforceMarks { get; set; } = true;

        public string Encode(byte[] data)
        {
            var sb = new StringBuilder(data.Length * 5 / 4 + 8);
            if (EnforceMarks)
                sb.Append(PrefixMark);

            var chars = new char[5];
            for (int i = 0; i < data.Length; i += 4)
            {
                int count = System.Math.Min(4, data.Length - i);
                uint tuple = 0;
                for (int j = 0; j < 4; j++)
                {
                    tuple <<= 8;
                    if (j < count)
                        tuple |= data[i + j];
                }

                if (tuple == 0 && count == 4)
                {
                    sb.Append('z');
                    continue;
                }

                for (int j = 4; j >= 0; j--)
                {
                    chars[j] = (char)(tuple % 85 + '!');
                    tuple /= 85;
                }
                sb.Append(chars, 0, count + 1);
            }

            if (EnforceMarks)
                sb.Append(SuffixMark);

            return sb.ToString();
        }
    }
}
