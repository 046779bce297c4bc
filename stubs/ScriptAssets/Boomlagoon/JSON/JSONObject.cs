// Stand-in for the Boomlagoon JSON store-asset script: JSONObject, JSONArray and JSONValue with a real parser.
// JSONValueType and JSONLogger are the app's own files (001_SRDebugger/src/Boomlagoon/JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// JSONValue has no ToString override in this stub, so ToString gives the class name, unlike
    /// Boomlagoon, whose JSONValue.ToString writes the value as JSON text.
    /// </summary>
    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type) { Type = type; }
        public JSONValue(string str) { Type = str == null ? JSONValueType.Null : JSONValueType.String; Str = str; }
        public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
        public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }
        public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
        public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }

        public static implicit operator JSONValue(string str) => new JSONValue(str);
        public static implicit operator JSONValue(double number) => new JSONValue(number);
        public static implicit operator JSONValue(bool boolean) => new JSONValue(boolean);
        public static implicit operator JSONValue(JSONObject obj) => new JSONValue(obj);
        public static implicit operator JSONValue(JSONArray array) => new JSONValue(array);
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        /// <summary>
        /// JSONArray has no ToString override in this stub, so ToString gives the class name,
        /// unlike Boomlagoon, whose JSONArray.ToString writes the array as JSON text.
        /// </summary>
        readonly List<JSONValue> values = new List<JSONValue>();

        public int Length => values.Count;
        public JSONValue this[int index] { get => values[index]; set => values[index] = value; }
        public void Add(JSONValue value) => values.Add(value);
        public IEnumerator<JSONValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Keys keep their insertion order. Getters of a missing key log an error and return null/NaN/false.</summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        /// <summary>
        /// JSONObject has no ToString override in this stub, so ToString gives the class name and
        /// cannot serialize the object, unlike Boomlagoon, whose JSONObject.ToString writes the
        /// keys and values as JSON text.
        /// </summary>
        readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();
        readonly List<string> order = new List<string>();

        public int Count => order.Count;
        public bool ContainsKey(string key) => values.ContainsKey(key);

        public void Add(string key, JSONValue value)
        {
            if (!values.ContainsKey(key)) order.Add(key);
            values[key] = value;
        }

        public JSONValue this[string key]
        {
            get { JSONValue v; return values.TryGetValue(key, out v) ? v : null; }
            set => Add(key, value);
        }

        public JSONValue GetValue(string key)
        {
            JSONValue v;
            if (values.TryGetValue(key, out v)) return v;
            JSONLogger.Error("JSONObject: no key \"" + key + "\"");
            return null;
        }

        public string GetString(string key) { var v = GetValue(key); return v != null && v.Type == JSONValueType.String ? v.Str : null; }
        public double GetNumber(string key) { var v = GetValue(key); return v != null && v.Type == JSONValueType.Number ? v.Number : double.NaN; }
        public bool GetBoolean(string key) { var v = GetValue(key); return v != null && v.Type == JSONValueType.Boolean && v.Boolean; }
        public JSONObject GetObject(string key) { var v = GetValue(key); return v != null && v.Type == JSONValueType.Object ? v.Obj : null; }
        public JSONArray GetArray(string key) { var v = GetValue(key); return v != null && v.Type == JSONValueType.Array ? v.Array : null; }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            foreach (string k in order) yield return new KeyValuePair<string, JSONValue>(k, values[k]);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The object the text holds, or null (with an error logged) when it is not a JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var p = new Parser(text);
            try
            {
                p.SkipBlanks();
                JSONObject obj = p.ParseObject();
                p.SkipBlanks();
                if (p.pos != text.Length) throw p.Fail("unexpected text after the object");
                return obj;
            }
            catch (FormatException e)
            {
                JSONLogger.Error("JSONObject.Parse: " + e.Message);
                return null;
            }
        }

        sealed class Parser
        {
            readonly string s;
            public int pos;

            public Parser(string s) { this.s = s; }

            public FormatException Fail(string what) => new FormatException(what + " at position " + pos);

            public void SkipBlanks() { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }

            char Peek() { if (pos >= s.Length) throw Fail("unexpected end"); return s[pos]; }

            void Expect(char c) { if (Peek() != c) throw Fail("'" + c + "' expected"); pos++; }

            public JSONObject ParseObject()
            {
                var obj = new JSONObject();
                Expect('{');
                SkipBlanks();
                if (Peek() == '}') { pos++; return obj; }
                while (true)
                {
                    SkipBlanks();
                    string key = ParseString();
                    SkipBlanks();
                    Expect(':');
                    obj.Add(key, ParseValue());
                    SkipBlanks();
                    if (Peek() == ',') { pos++; continue; }
                    Expect('}');
                    return obj;
                }
            }

            JSONArray ParseArray()
            {
                var arr = new JSONArray();
                Expect('[');
                SkipBlanks();
                if (Peek() == ']') { pos++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue());
                    SkipBlanks();
                    if (Peek() == ',') { pos++; continue; }
                    Expect(']');
                    return arr;
                }
            }

            JSONValue ParseValue()
            {
                SkipBlanks();
                char c = Peek();
                if (c == '{') return new JSONValue(ParseObject());
                if (c == '[') return new JSONValue(ParseArray());
                if (c == '"') return new JSONValue(ParseString());
                if (c == '-' || char.IsDigit(c)) return new JSONValue(ParseNumber());
                if (Word("true")) return new JSONValue(true);
                if (Word("false")) return new JSONValue(false);
                if (Word("null")) return new JSONValue(JSONValueType.Null);
                throw Fail("value expected");
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(s, pos, w, 0, w.Length) != 0) return false;
                pos += w.Length;
                return true;
            }

            double ParseNumber()
            {
                int start = pos;
                if (s[pos] == '-') pos++;
                while (pos < s.Length && (char.IsDigit(s[pos]) || "+-.eE".IndexOf(s[pos]) >= 0)) pos++;
                double d;
                if (!double.TryParse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    pos = start;
                    throw Fail("bad number");
                }
                return d;
            }

            string ParseString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    pos++;
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = Peek();
                    pos++;
                    switch (e)
                    {
                        case '"': case '\\': case '/': sb.Append(e); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code;
                            if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                throw Fail("bad \\u escape");
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        default: throw Fail("bad escape");
                    }
                }
            }
        }
    }
}
