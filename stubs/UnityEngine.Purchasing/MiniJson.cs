// Stand-in for Unity IAP's MiniJson: a small JSON reader (objects as Dictionary<string, object>,
// arrays as List<object>, numbers as long or double, true/false, strings, null).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        /// <summary>The parsed value, or null when the text is not JSON.</summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
                return null;
            try
            {
                Parser parser = new Parser(json);
                object value = parser.ReadValue();
                parser.SkipSpace();
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private sealed class Parser
        {
            private readonly string text;
            private int pos;

            public Parser(string text)
            {
                this.text = text;
            }

            public bool AtEnd
            {
                get { return pos >= text.Length; }
            }

            public void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }

            private char Peek()
            {
                SkipSpace();
                if (AtEnd)
                    throw new FormatException("unexpected end");
                return text[pos];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                    throw new FormatException("expected " + c);
                pos++;
            }

            public object ReadValue()
            {
                char c = Peek();
                switch (c)
                {
                    case '{':
                        return ReadObject();
                    case '[':
                        return ReadArray();
                    case '"':
                        return ReadString();
                    case 't':
                        return ReadWord("true", true);
                    case 'f':
                        return ReadWord("false", false);
                    case 'n':
                        return ReadWord("null", null);
                    default:
                        if (c == '-' || char.IsDigit(c))
                            return ReadNumber();
                        throw new FormatException("unexpected " + c);
                }
            }

            private object ReadWord(string word, object value)
            {
                if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                    throw new FormatException("expected " + word);
                pos += word.Length;
                return value;
            }

            private Dictionary<string, object> ReadObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                Expect('{');
                if (Peek() == '}')
                {
                    pos++;
                    return result;
                }
                while (true)
                {
                    if (Peek() != '"')
                        throw new FormatException("expected a key");
                    string key = ReadString();
                    Expect(':');
                    result[key] = ReadValue();
                    char c = Peek();
                    pos++;
                    if (c == '}')
                        return result;
                    if (c != ',')
                        throw new FormatException("expected , or }");
                }
            }

            private List<object> ReadArray()
            {
                List<object> result = new List<object>();
                Expect('[');
                if (Peek() == ']')
                {
                    pos++;
                    return result;
                }
                while (true)
                {
                    result.Add(ReadValue());
                    char c = Peek();
                    pos++;
                    if (c == ']')
                        return result;
                    if (c != ',')
                        throw new FormatException("expected , or ]");
                }
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                        throw new FormatException("unterminated string");
                    char c = text[pos++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (AtEnd)
                        throw new FormatException("unterminated escape");
                    char e = text[pos++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (pos + 4 > text.Length)
                                throw new FormatException("short \\u escape");
                            sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default:
                            throw new FormatException("bad escape");
                    }
                }
            }

            private object ReadNumber()
            {
                int start = pos;
                bool fraction = false;
                while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
                {
                    if (text[pos] == '.' || text[pos] == 'e' || text[pos] == 'E')
                        fraction = true;
                    pos++;
                }
                string number = text.Substring(start, pos - start);
                long whole;
                if (!fraction && long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                    return whole;
                double real;
                if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                    return real;
                throw new FormatException("bad number " + number);
            }
        }
    }
}
