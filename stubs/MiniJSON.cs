// Stand-in for MiniJSON, handing the parsing and writing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long,
    /// numbers with a dot or exponent double. Malformed text gives null.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return ToObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    string text = e.GetRawText();
                    long l;
                    if (text.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(w, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            if (value == null) { w.WriteNullValue(); return; }
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.String: w.WriteStringValue((string)value); return;
                case TypeCode.Char: w.WriteStringValue(value.ToString()); return;
                case TypeCode.Boolean: w.WriteBooleanValue((bool)value); return;
                // MiniJSON writes an enum as a string of its name, unlike this stub.
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                    // Enums come here too, written as their numbers.
                    w.WriteNumberValue(Convert.ToInt64(value)); return;
                case TypeCode.UInt64: w.WriteNumberValue(Convert.ToUInt64(value)); return;
                case TypeCode.Decimal: w.WriteNumberValue((decimal)value); return;
                case TypeCode.Single:
                case TypeCode.Double:
                    double d = Convert.ToDouble(value);
                    // JSON has no NaN or infinity; they are written as the runtime prints them.
                    if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteRawValue(d.ToString(CultureInfo.InvariantCulture), true);
                    else if (value is float) w.WriteNumberValue((float)value);
                    else w.WriteNumberValue(d);
                    return;
            }
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
                return;
            }
            IEnumerable list = value as IEnumerable;
            if (list != null)
            {
                w.WriteStartArray();
                foreach (object item in list) Write(w, item);
                w.WriteEndArray();
                return;
            }
            w.WriteStringValue(value.ToString());
        }
    }
}
