// Stand-in for MiniJSON (namespace MiniJSON): Json.Deserialize turns JSON text into
// Dictionary<string, object>, List<object>, string, long, double, bool and null; Serialize
// writes such values back as JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Returns null for text that is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            object value;
            if (!JsonText.TryParse(json, out value))
                return null;
            return Convert(value);
        }

        private static object Convert(object value)
        {
            JsonText.Members members = value as JsonText.Members;
            if (members != null)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> m in members)
                    dict[m.Key] = Convert(m.Value);
                return dict;
            }
            List<object> items = value as List<object>;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                    items[i] = Convert(items[i]);
                return items;
            }
            return value;
        }

        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object obj)
        {
            if (obj == null)
            {
                sb.Append("null");
            }
            else if (obj is string)
            {
                JsonText.WriteString(sb, (string)obj);
            }
            else if (obj is char || obj is Enum)
            {
                JsonText.WriteString(sb, obj.ToString());
            }
            else if (obj is bool)
            {
                sb.Append((bool)obj ? "true" : "false");
            }
            else if (obj is IDictionary)
            {
                IDictionary dict = (IDictionary)obj;
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    JsonText.WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (obj is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IList)obj)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (obj is float || obj is double || obj is decimal)
            {
                JsonText.WriteNumber(sb, System.Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            }
            else if (Type.GetTypeCode(obj.GetType()) >= TypeCode.SByte && Type.GetTypeCode(obj.GetType()) <= TypeCode.UInt64)
            {
                sb.Append(System.Convert.ToString(obj, CultureInfo.InvariantCulture));
            }
            else
            {
                JsonText.WriteString(sb, obj.ToString());
            }
        }
    }
}
