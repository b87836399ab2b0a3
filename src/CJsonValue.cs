/*
 * Wraps a JSON text that MiniJSON parses once at construction, and reads values from the parsed
 * tree by list index or map key. When the root is not the shape a lookup needs, the accessors fall
 * back to shared empty collections, so a missing value comes back as null, default(T) or the
 * caller's default instead of throwing. Values found are converted by Cast, which uses Convert for
 * the common scalar types and a plain cast for anything else. CJsonHelper reparses and
 * reserializes a JSON text, then walks it character by character to add line breaks and
 * indentation.
 */
using System;
using System.Collections.Generic;
using MiniJSON;


public class CJsonValue
{
    private string m_sJson;
    private object m_jsonObj;
    
    public CJsonValue()
    {
        // An empty object is parsed so that the root starts as a map and key lookups work on a
        // fresh instance.
        m_sJson = "{}";
        m_jsonObj = Json.Deserialize(m_sJson);
    }
    
    public CJsonValue(string sJson)
    {
        m_sJson = sJson;
        // If parsing yields null or a scalar, GetList and GetMap fall back to the shared empty
        // collections, so every lookup reports the value as missing.
        m_jsonObj = Json.Deserialize(m_sJson);
    }

    

    // static
    private static readonly List<object> defaultList = new List<object>();
    /// <summary>
    /// Both defaults are static and handed out by reference, so anything added to one is seen by
    /// every later fallback in every instance.
    /// </summary>
    private static readonly Dictionary<string, object> defaultMap = new Dictionary<string, object>();


    public bool Contains(string key)
    {
        Dictionary<string, object> map = GetMap();
        return map.ContainsKey(key);
    }

    /// <summary>
    /// The default is used only when the index is out of range or the stored value is JSON null; a
    /// present value still goes through Cast, which can throw if it does not convert.
    /// </summary>
    public T Get<T>(int index, T defaultValue)
    {
        object value = _GetValue(index);
        return (value != null) ? Cast<T>(value) : defaultValue;
    }

    /// <summary>
    /// A missing value reaches Cast as null and comes back as default(T), so this cannot tell a
    /// missing value from a stored zero or false.
    /// </summary>
    public T Get<T>(int index)
    {
        return Cast<T>( _GetValue(index) );
    }

    public T Get<T>(string key, T defaultValue)
    {
        object value = _GetValue(key);
        return (value != null) ? Cast<T>(value) : defaultValue;
    }

    public T Get<T>(string key)
    {
        return Cast<T>( _GetValue(key) );
    }

    public List<object> GetList()
    {
        return GetList(m_jsonObj);
    }
    
    public static List<object> GetList(object jsonObj)
    {
        if (jsonObj != null  &&  jsonObj is List<object>) {
            return jsonObj as List<object>;
        }
        return defaultList;
    }

    public Dictionary<string, object> GetMap()
    {
        return GetMap(m_jsonObj);
    }

    public static Dictionary<string, object> GetMap(object jsonObj)
    {
        if (jsonObj != null  &&  jsonObj is Dictionary<string, object>) {
            return jsonObj as Dictionary<string, object>;
        }
        return defaultMap;
    }

    private object _GetValue(int index)
    {
        List<object> l = GetList();
        if (index < l.Count) {
            return l[index];
        }
        return null;
    }

    private object _GetValue(string key)
    {
        Dictionary<string, object> m = GetMap();
        if (m.ContainsKey(key)) {
            return m[key];
        }
        return null;
    }

    public object this[string key]
    {
        get {
            return _GetValue(key);
        }
    }

    /// <summary>
    /// Dispatches on the simple type name. Numeric targets go through Convert, which rounds instead
    /// of truncating: a stored 2.5 read as Int32 gives 2 and 3.5 gives 4 (round half to even).
    /// Other target types are cast directly and throw InvalidCastException when the stored object
    /// is of another type.
    /// </summary>
    private T Cast<T>(object obj)
    {
        if (obj == null)
        {
            return default(T);
        }

        switch (typeof(T).Name)
        {
        case "Int32":
            return (T)(object)Convert.ToInt32(obj);
        case "Int64":
            return (T)(object)Convert.ToInt64(obj);
        case "Double":
            return (T)(object)Convert.ToDouble(obj);
        case "Boolean":
            return (T)(object)Convert.ToBoolean(obj);
        case "String":
            // Any value is stringified: a number becomes its text, and a nested list or map
            // becomes its .NET type name, not JSON.
            return (T)(object)obj.ToString();
        default:
            return (T)obj;
        }
    }

    public override string ToString()
    {
        // Returns the text given at construction, not a reserialization, so it can differ from the
        // parsed content.
        return m_sJson;
    }

    public string PrettyPrint()
    {
        return CJsonHelper.FormatJson(m_sJson);
    }
}

class CJsonHelper
{
    const string INDENT_STRING = "    ";

    public static string FormatJson(string str)
    {
        // Text that does not parse is returned unchanged; otherwise it is reserialized so the walk
        // below starts from MiniJSON's own output instead of the caller's spacing.
        object jsonObj = Json.Deserialize(str);
        if (jsonObj == null) {
            return str;
        }
        str = Json.Serialize(jsonObj);

        int indent = 0;
        bool quoted = false;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < str.Length; i++)
        {
            char ch = str[i];

            switch (ch)
            {
            // Structural characters get line breaks only outside string literals. For example,
            // "{}" becomes a brace, a line holding one indent, and the closing brace on its own
            // line.
            case '{':
            case '[':
                sb.Append(ch);
                if (!quoted) {
                    sb.AppendLine();
                    _AppendIndent(sb, ++indent);
                }
                break;

            case '}':
            case ']':
                if (!quoted) {
                    sb.AppendLine();
                    _AppendIndent(sb, --indent);
                }
                sb.Append(ch);
                break;

            case '"':
                sb.Append(ch);
                bool escaped = false;
                int index = i;
                // Counts the backslashes right before the quote: an odd count means it is escaped.
                // For a quote preceded by one backslash the flag ends true and the quote does not
                // toggle; with two backslashes it ends false and the quote toggles.
                while (index > 0  &&  str[--index] == '\\') {
                    escaped = !escaped;
                }
                if (!escaped) {
                    quoted = !quoted;
                }
                break;

            case ',':
                sb.Append(ch);
                if (!quoted) {
                    sb.AppendLine();
                    _AppendIndent(sb, indent);
                }
                break;

            case ':':
                sb.Append(ch);
                if (!quoted) {
                    sb.Append(" ");
                }
                break;

            default:
                sb.Append(ch);
                break;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes n copies of INDENT_STRING; with n zero or negative nothing is written.
    /// </summary>
    private static void _AppendIndent(System.Text.StringBuilder sb, int n)
    {
        for (int i = 0; i < n; i++) {
            sb.Append(INDENT_STRING);
        }
    }
}
