// Stand-in for the third-party Unity JSONObject asset: a JSON tree that parses (through Newtonsoft.Json) and prints real JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One JSON value. Objects and arrays keep their children in <see cref="list"/> (objects keep the
/// field names alongside, in order). Strings are held unescaped in <see cref="str"/>; numbers keep
/// either a whole value (long) or a floating one (double), so integers never lose precision.
/// Missing fields read as null, and text that is not JSON parses to a NULL value (unless strict).
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    /// <summary>Called by the GetField(ref ...) forms when the field can't be read.</summary>
    public delegate void FieldNotFound(string name);

    private Type type = Type.NULL;
    private readonly List<string> keys = new List<string>();
    private long wholeValue;
    private double floatValue;
    private bool isWhole = true;

    /// <summary>Children: the values of an object (in field order) or the items of an array.</summary>
    public List<JSONObject> list = new List<JSONObject>();
    /// <summary>The text of a STRING value, unescaped; null for other types.</summary>
    public string str;
    /// <summary>The value of a BOOL; false for other types.</summary>
    public bool b;

    /// <summary>The value of a NUMBER as an int (a floating value is truncated); 0 for other types.</summary>
    public int intgr
    {
        get { return type != Type.NUMBER ? 0 : isWhole ? (int)wholeValue : (int)floatValue; }
    }

    /// <summary>A NULL value; adding a field makes it an OBJECT.</summary>
    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
    }

    /// <summary>Parses JSON text. Text that is empty or not JSON gives a NULL value.</summary>
    public JSONObject(string json) : this(json, -1, false, false) { }

    /// <summary>
    /// Parses JSON text. A negative maxDepth means no limit; otherwise containers nested deeper
    /// than maxDepth are left out (NULL) unless storeExcessLevels keeps them. With strict, text
    /// that is not JSON throws a FormatException instead of giving a NULL value.
    /// </summary>
    public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            if (strict) throw new FormatException("JSONObject: empty JSON text");
            return;
        }

        JToken token;
        try
        {
            token = ParseToken(json);
        }
        catch (JsonException e)
        {
            if (strict) throw new FormatException("JSONObject: invalid JSON: " + e.Message, e);
            return;
        }

        CopyFrom(FromToken(token, 0, maxDepth, storeExcessLevels));
    }

    public static JSONObject Create(long value)
    {
        return new JSONObject(Type.NUMBER) { wholeValue = value, isWhole = true };
    }

    /// <summary>A STRING value holding the given text as it is (a null text gives a NULL value).</summary>
    public static JSONObject StringObject(string value)
    {
        return value == null ? new JSONObject() : new JSONObject(Type.STRING) { str = value };
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
        set { SetField(name, value); }
    }

    /// <summary>The index-th child of an array or object, or null when there is none.</summary>
    public JSONObject this[int index]
    {
        get { return index >= 0 && index < list.Count ? list[index] : null; }
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.IndexOf(name) >= 0;
    }

    /// <summary>The value of the named field (the first one, if added twice), or null when absent.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int index = keys.IndexOf(name);
        return index >= 0 ? list[index] : null;
    }

    /// <summary>
    /// Reads a string field: a STRING gives its text, a NUMBER or BOOL its JSON text. When the
    /// field is absent, null, an object or an array, field is left as it was, fail (if any) is
    /// called, and false is returned.
    /// </summary>
    public bool GetField(ref string field, string name, FieldNotFound fail = null)
    {
        JSONObject value = GetField(name);
        if (value != null)
        {
            switch (value.type)
            {
                case Type.STRING: field = value.str; return true;
                case Type.NUMBER:
                case Type.BOOL: field = value.ToString(); return true;
            }
        }
        fail?.Invoke(name);
        return false;
    }

    /// <summary>
    /// Reads an int field: a NUMBER (a floating value is truncated), or a STRING holding an
    /// integer. Otherwise field is left as it was, fail (if any) is called, and false is returned.
    /// </summary>
    public bool GetField(ref int field, string name, FieldNotFound fail = null)
    {
        JSONObject value = GetField(name);
        if (value != null && value.type == Type.NUMBER)
        {
            field = value.intgr;
            return true;
        }
        int parsed;
        if (value != null && value.type == Type.STRING &&
            int.TryParse(value.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
        {
            field = parsed;
            return true;
        }
        fail?.Invoke(name);
        return false;
    }

    /// <summary>
    /// Adds a field. A NULL value becomes an OBJECT first; on an ARRAY the value is appended and
    /// the name ignored. A name that is already there is added again (see SetField).
    /// </summary>
    public void AddField(string name, JSONObject value)
    {
        if (value == null) value = new JSONObject();
        switch (type)
        {
            case Type.NULL:
                type = Type.OBJECT;
                keys.Clear();
                list.Clear();
                goto case Type.OBJECT;
            case Type.OBJECT:
                keys.Add(name);
                list.Add(value);
                break;
            case Type.ARRAY:
                list.Add(value);
                break;
            default:
                throw new InvalidOperationException("JSONObject: can't add a field to a " + type + " value");
        }
    }

    public void AddField(string name, string value)
    {
        AddField(name, StringObject(value));
    }

    public void AddField(string name, long value)
    {
        AddField(name, Create(value));
    }

    /// <summary>Replaces the named field's value in place, or adds the field when it is absent.</summary>
    public void SetField(string name, JSONObject value)
    {
        int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        if (index >= 0)
        {
            list[index] = value ?? new JSONObject();
        }
        else
        {
            AddField(name, value);
        }
    }

    /// <summary>
    /// The fields of an OBJECT as text: a STRING gives its text, a NUMBER or BOOL its JSON text;
    /// null, object and array fields are left out. A value that is not an OBJECT gives an empty
    /// dictionary. For a name added twice the last value wins.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        var result = new Dictionary<string, string>();
        if (type != Type.OBJECT) return result;
        for (int i = 0; i < keys.Count; i++)
        {
            JSONObject value = list[i];
            if (value.type == Type.STRING) result[keys[i]] = value.str;
            else if (value.type == Type.NUMBER || value.type == Type.BOOL) result[keys[i]] = value.ToString();
        }
        return result;
    }

    /// <summary>Compact JSON text.</summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    private void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                PrintString(sb, str);
                break;
            case Type.NUMBER:
                if (isWhole) sb.Append(wholeValue.ToString(CultureInfo.InvariantCulture));
                else if (double.IsNaN(floatValue) || double.IsInfinity(floatValue)) sb.Append("null");
                else sb.Append(floatValue.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    PrintString(sb, i < keys.Count ? keys[i] : string.Empty);
                    sb.Append(':');
                    PrintChild(sb, list[i]);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    PrintChild(sb, list[i]);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void PrintChild(StringBuilder sb, JSONObject child)
    {
        if (child == null) sb.Append("null");
        else child.Print(sb);
    }

    private static void PrintString(StringBuilder sb, string text)
    {
        sb.Append('"');
        foreach (char c in text ?? string.Empty)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < 0x20 || c == '\u2028' || c == '\u2029')
                        sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    // Parses exactly one JSON value; strings that look like dates stay strings.
    private static JToken ParseToken(string json)
    {
        using (var reader = new JsonTextReader(new StringReader(json.TrimStart('\uFEFF'))))
        {
            reader.DateParseHandling = DateParseHandling.None;
            reader.FloatParseHandling = FloatParseHandling.Double;
            reader.MaxDepth = null;
            JToken token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                    throw new JsonReaderException("JSONObject: more text after the JSON value");
            }
            return token;
        }
    }

    private static JSONObject FromToken(JToken token, int depth, int maxDepth, bool storeExcessLevels)
    {
        bool container = token.Type == JTokenType.Object || token.Type == JTokenType.Array;
        if (container && maxDepth >= 0 && depth > maxDepth && !storeExcessLevels)
        {
            return new JSONObject();
        }

        switch (token.Type)
        {
            case JTokenType.Object:
                var obj = new JSONObject(Type.OBJECT);
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    obj.keys.Add(property.Name);
                    obj.list.Add(FromToken(property.Value, depth + 1, maxDepth, storeExcessLevels));
                }
                return obj;
            case JTokenType.Array:
                var array = new JSONObject(Type.ARRAY);
                foreach (JToken item in (JArray)token)
                {
                    array.list.Add(FromToken(item, depth + 1, maxDepth, storeExcessLevels));
                }
                return array;
            case JTokenType.Integer:
                object raw = ((JValue)token).Value;
                if (raw is long || raw is int)
                    return Create(Convert.ToInt64(raw, CultureInfo.InvariantCulture));
                // Too big for a long (BigInteger): keep it as a floating value.
                return new JSONObject(Type.NUMBER)
                {
                    isWhole = false,
                    floatValue = double.Parse(token.ToString(Formatting.None), CultureInfo.InvariantCulture)
                };
            case JTokenType.Float:
                return new JSONObject(Type.NUMBER)
                {
                    isWhole = false,
                    floatValue = Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture)
                };
            case JTokenType.String:
                return StringObject((string)token);
            case JTokenType.Boolean:
                return new JSONObject(Type.BOOL) { b = (bool)token };
            default:
                return new JSONObject();
        }
    }

    private void CopyFrom(JSONObject other)
    {
        type = other.type;
        keys.Clear();
        keys.AddRange(other.keys);
        list = other.list;
        str = other.str;
        b = other.b;
        wholeValue = other.wholeValue;
        floatValue = other.floatValue;
        isWhole = other.isWhole;
    }
}
