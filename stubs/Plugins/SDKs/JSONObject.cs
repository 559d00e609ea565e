// Stand-in for the JSONObject plug-in (global namespace): a JSON value that is parsed from text,
// read by field name or position, built with AddField/Add and printed back by ToString.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    private Type type = Type.NULL;
    private bool b;

    // Values of an array, or of an object (then keys[i] names list[i]).
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public float n;

    /// <summary>
    /// Parses JSON text; text that is not JSON gives a NULL object.
    /// </summary>
    public JSONObject(string str)
    {
        object value;
        if (JsonText.TryParse(str, out value))
            Fill(value);
    }

    public JSONObject(Type t)
    {
        type = t;
    }

    private JSONObject(object value)
    {
        Fill(value);
    }

    private void Fill(object value)
    {
        JsonText.Members members = value as JsonText.Members;
        List<object> items = value as List<object>;
        if (members != null)
        {
            type = Type.OBJECT;
            foreach (KeyValuePair<string, object> m in members)
            {
                keys.Add(m.Key);
                list.Add(new JSONObject(m.Value));
            }
        }
        else if (items != null)
        {
            type = Type.ARRAY;
            foreach (object item in items)
                list.Add(new JSONObject(item));
        }
        else if (value is string)
        {
            type = Type.STRING;
            str = (string)value;
        }
        else if (value is bool)
        {
            type = Type.BOOL;
            b = (bool)value;
        }
        else if (value is long)
        {
            type = Type.NUMBER;
            n = (long)value;
        }
        else if (value is double)
        {
            type = Type.NUMBER;
            n = (float)(double)value;
        }
        else
        {
            type = Type.NULL;
        }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public int Count
    {
        get { return list.Count; }
    }

    public IEnumerator<JSONObject> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    /// <summary>
    /// The value of the named field, or null when this is not an object or has no such field.
    /// </summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT)
            return null;
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    public bool GetField(out float field, string name)
    {
        JSONObject f = GetField(name);
        if (f != null && f.type == Type.NUMBER)
        {
            field = f.n;
            return true;
        }
        field = 0f;
        return false;
    }

    public bool GetField(out int field, string name)
    {
        JSONObject f = GetField(name);
        if (f != null && f.type == Type.NUMBER)
        {
            field = (int)f.n;
            return true;
        }
        field = 0;
        return false;
    }

    public JSONObject this[string index]
    {
        get { return GetField(index); }
        set
        {
            int i = type == Type.OBJECT ? keys.IndexOf(index) : -1;
            if (i >= 0)
                list[i] = value;
            else
                AddField(index, value);
        }
    }

    public void Add(JSONObject obj)
    {
        if (obj == null)
            return;
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            keys.Clear();
        }
        list.Add(obj);
    }

    public void AddField(string name, JSONObject obj)
    {
        if (obj == null)
            obj = new JSONObject(Type.NULL);
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list.Clear();
            keys.Clear();
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string val)
    {
        JSONObject o = new JSONObject(Type.STRING);
        o.str = val;
        if (val == null)
            o.type = Type.NULL;
        AddField(name, o);
    }

    public void AddField(string name, float val)
    {
        JSONObject o = new JSONObject(Type.NUMBER);
        o.n = val;
        AddField(name, o);
    }

    public void AddField(string name, int val)
    {
        AddField(name, (float)val);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                JsonText.WriteString(sb, str ?? "");
                break;
            case Type.NUMBER:
                JsonText.WriteNumber(sb, double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    JsonText.WriteString(sb, keys[i]);
                    sb.Append(':');
                    list[i].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    list[i].Write(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }
}
