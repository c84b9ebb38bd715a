using Newtonsoft.Json.Linq;

namespace SmartKey.Common
{
    public static class ConversionTool
    {
        /// <summary>
        /// The text of the value, whatever its kind: an object such as "items" comes back as its
        /// JSON. "" when the key is missing.
        /// </summary>
        public static string json_string(JToken token, string key)
        {
            JToken value = token[key];
            if (value == null)
            {
                return string.Empty;
            }
            return value.Type == JTokenType.String ? value.Value<string>() : value.ToString();
        }

        /// <summary>
        /// 0 when the key is missing or not an integer.
        /// </summary>
        public static int json_int(JToken token, string key)
        {
            JToken value = token[key];
            if (value != null && value.Type == JTokenType.Integer)
            {
                return value.Value<int>();
            }
            return 0;
        }
    }
}
