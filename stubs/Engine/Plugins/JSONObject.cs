// Stand-in for the JSONObject plug-in (the members the game calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// A JSON value as a tree: an OBJECT keeps its field names in order and their values in `list`,
// an ARRAY its items in `list`. Text that is not JSON reads as a NULL.
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public ArrayList list;
    public string str;
    public float n;
    public bool b;
    List<string> m_keys;

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT) list = new ArrayList();
        if (t == Type.OBJECT) m_keys = new List<string>();
    }

    public JSONObject(float f)
    {
        type = Type.NUMBER;
        n = f;
    }

    public JSONObject(string text)
    {
        Fill(MiniJSON.Json.Deserialize(text));
    }

    void Fill(object value)
    {
        switch (value)
        {
            case null:
                type = Type.NULL;
                break;
            case string s:
                type = Type.STRING;
                str = s;
                break;
            case bool flag:
                type = Type.BOOL;
                b = flag;
                break;
            case long l:
                type = Type.NUMBER;
                n = l;
                break;
            case double d:
                type = Type.NUMBER;
                n = (float)d;
                break;
            case Dictionary<string, object> dict:
                type = Type.OBJECT;
                list = new ArrayList();
                m_keys = new List<string>();
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    var field = new JSONObject();
                    field.Fill(pair.Value);
                    m_keys.Add(pair.Key);
                    list.Add(field);
                }
                break;
            case List<object> items:
                type = Type.ARRAY;
                list = new ArrayList();
                foreach (object item in items)
                {
                    var element = new JSONObject();
                    element.Fill(item);
                    list.Add(element);
                }
                break;
        }
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && m_keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int i = m_keys.IndexOf(name);
        return i < 0 ? null : (JSONObject)list[i];
    }

    public void AddField(string name, int value)
    {
        AddField(name, new JSONObject((float)value));
    }

    public void AddField(string name, JSONObject value)
    {
        if (type == Type.NULL)
        {
            type = Type.OBJECT;
            list = new ArrayList();
            m_keys = new List<string>();
        }
        if (type != Type.OBJECT) throw new InvalidOperationException("AddField on a JSON " + type);
        m_keys.Add(name);
        list.Add(value);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                sb.Append(MiniJSON.Json.Serialize(str ?? ""));
                break;
            case Type.NUMBER:
                if (n == Math.Floor(n) && Math.Abs(n) < 1e15f) sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
                else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(MiniJSON.Json.Serialize(m_keys[i])).Append(':');
                    WriteItem(sb, list[i]);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    WriteItem(sb, list[i]);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    static void WriteItem(StringBuilder sb, object item)
    {
        if (item is JSONObject json) json.Write(sb);
        else sb.Append("null");
    }
}
