/*
 * A recursive-descent parser that reads one value and then requires that only whitespace remain.
 * ParseValue looks at the first non-space character to choose object, array, string or literal,
 * and falls back to a number. ParseObject and ParseArray call back into ParseValue for each
 * member. Every step shares one position index passed by ref and advances it past what it
 * consumed.
 */
using System;
using System.Globalization;
using System.Text;

namespace GartaNix.SimpleJSON
{
    /// <summary>
    /// Reads JSON text into nodes. Malformed text throws a FormatException.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpaces(text, ref pos);
            // Only whitespace may follow the value: in "true x" ParseValue stops at 4, SkipSpaces
            // moves to 5, and 5 < 6 throws.
            if (pos < text.Length)
            {
                throw new FormatException("JSON: unexpected text at " + pos);
            }
            return node;
        }

        private static JSONNode ParseValue(string text, ref int pos)
        {
            SkipSpaces(text, ref pos);
            if (pos >= text.Length)
            {
                // Empty or all-space input ends here, as does text cut off before a value.
                throw new FormatException("JSON: unexpected end");
            }

            char c = text[pos];
            if (c == '{')
            {
                return ParseObject(text, ref pos);
            }
            if (c == '[')
            {
                return ParseArray(text, ref pos);
            }
            if (c == '"')
            {
                return new JSONString(ParseString(text, ref pos));
            }
            // Literals match case-sensitively, so "True" falls through to the number scan, reads
            // nothing and throws bad value.
            if (Word(text, ref pos, "true"))
            {
                return new JSONBool(true);
            }
            if (Word(text, ref pos, "false"))
            {
                return new JSONBool(false);
            }
            if (Word(text, ref pos, "null"))
            {
                return new JSONNull();
            }

            int start = pos;
            // The run stops at the first character outside the set, so in [12,3] it takes 12.
            // Order inside the run is left to double.TryParse, which reads -1.5e2 as -150.
            while (pos < text.Length && "+-.eE0123456789".IndexOf(text[pos]) >= 0)
            {
                pos++;
            }
            double number;
            if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("JSON: bad value at " + start);
            }
            return new JSONNumber(number);
        }

        private static JSONNode ParseObject(string text, ref int pos)
        {
            JSONObject obj = new JSONObject();
            // Steps over the opening brace that ParseValue saw.
            pos++;
            SkipSpaces(text, ref pos);
            if (Word(text, ref pos, "}"))
            {
                return obj;
            }
            do
            {
                SkipSpaces(text, ref pos);
                if (pos >= text.Length || text[pos] != '"')
                {
                    throw new FormatException("JSON: key expected at " + pos);
                }
                string key = ParseString(text, ref pos);
                SkipSpaces(text, ref pos);
                Expect(text, ref pos, ":");
                // Add replaces on a repeated key, so {"a":1,"a":2} reads a as 2.
                obj.Add(key, ParseValue(text, ref pos));
                SkipSpaces(text, ref pos);
            }
            while (Word(text, ref pos, ","));
            // A trailing comma, as in {"a":1,}, fails earlier at the key check, because the
            // closing brace is not a quote.
            Expect(text, ref pos, "}");
            return obj;
        }

        private static JSONNode ParseArray(string text, ref int pos)
        {
            JSONArray array = new JSONArray();
            pos++;
            SkipSpaces(text, ref pos);
            if (Word(text, ref pos, "]"))
            {
                return array;
            }
            do
            {
                array.Add(ParseValue(text, ref pos));
                SkipSpaces(text, ref pos);
            }
            while (Word(text, ref pos, ","));
            // In [1,] the comma sends ParseValue to the closing bracket, where the empty number
            // scan throws bad value.
            Expect(text, ref pos, "]");
            return array;
        }

        private static string ParseString(string text, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            // Stops at the first quote that no backslash escapes, or at the end of the text, in
            // which case Expect below throws for the missing closing quote.
            while (pos < text.Length && text[pos] != '"')
            {
                char c = text[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= text.Length)
                {
                    break;
                }
                char escaped = text[pos++];
                switch (escaped)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    // Any other escaped character is kept as is, which covers \", \\ and \/.
                    default: sb.Append(escaped); break;
                }
            }
            Expect(text, ref pos, "\"");
            return sb.ToString();
        }

        private static void SkipSpaces(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        /// <summary>
        /// Steps over word if the text continues with it.
        /// </summary>
        private static bool Word(string text, ref int pos, string word)
        {
            // A remainder shorter than the word does not match, so text ending in tru is not read
            // as true.
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
            {
                return false;
            }
            pos += word.Length;
            return true;
        }

        private static void Expect(string text, ref int pos, string word)
        {
            if (!Word(text, ref pos, word))
            {
                // pos is unchanged on a failed match, so the message points to where the word
                // should start.
                throw new FormatException("JSON: '" + word + "' expected at " + pos);
            }
        }
    }
}
