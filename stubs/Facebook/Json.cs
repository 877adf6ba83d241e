// Stand-in for the Facebook SDK's MiniJSON: JSON text to and from Dictionary<string,object>, List<object>, long, double, string and bool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Objects become Dictionary&lt;string,object&gt;, arrays List&lt;object&gt;, whole numbers long,
        /// other numbers double. Text that is not JSON gives null.
        /// </summary>
        public static object Deserialize(string json) {
            if (json == null) {
                return null;
            }
            try {
                // Text with anything after the first JSON value, such as "1 2", gives null here,
                // while MiniJSON returns the first value and ignores the rest.
                using (JsonDocument doc = JsonDocument.Parse(json)) {
                    return FromElement(doc.RootElement);
                }
            }
            catch (JsonException) {
                return null;
            }
        }

        public static string Serialize(object obj) {
            JsonWriterOptions options = new JsonWriterOptions();
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            using (MemoryStream stream = new MemoryStream()) {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static object FromElement(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) {
                        dict[p.Name] = FromElement(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) {
                        list.Add(FromElement(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value) {
            if (value == null) {
                writer.WriteNullValue();
            }
            else if (value is string || value is char || value is Enum) {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool) {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary) {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value) {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable) {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value) {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is sbyte || value is byte || value is short || value is ushort
                || value is int || value is uint || value is long) {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (value is ulong) {
                writer.WriteNumberValue((ulong)value);
            }
            else if (value is decimal) {
                writer.WriteNumberValue((decimal)value);
            }
            else if (value is float || value is double) {
                double d = Convert.ToDouble(value);
                if (double.IsNaN(d) || double.IsInfinity(d)) {
                    writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
                else if (value is float) {
                    writer.WriteNumberValue((float)value);
                }
                else {
                    writer.WriteNumberValue(d);
                }
            }
            else {
                writer.WriteStringValue(value.ToString());
            }
        }
    }
}
