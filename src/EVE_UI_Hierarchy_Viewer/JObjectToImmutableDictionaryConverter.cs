/*
 * Reads JSON objects for Json.NET into ImmutableDictionary<string, object> trees; it does not
 * write. Nested objects become nested immutable dictionaries. Arrays become List<object>, where
 * object elements are converted and other elements stay as JToken. Scalar values become plain .NET
 * values through ToObject<object>.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Linq;

namespace EVE_UI_Hierarchy_Viewer {
    class JObjectToImmutableDictionaryConverter : JsonConverter {
        /// <summary>
        /// Both declared types are accepted, so a property of either type is read through
        /// ConvertJObject.
        /// </summary>
        public override bool CanConvert(System.Type objectType) => objectType == typeof(JObject) || objectType == typeof(ImmutableDictionary<string, object>);

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
            var jObject = JObject.Load(reader);
            return ConvertJObject(jObject);
        }

        private ImmutableDictionary<string, object> ConvertJObject(JObject jObject) {
            var dict = new Dictionary<string, object>();
            foreach (var property in jObject.Properties()) {
                var value = property.Value;
                if (value is JObject nestedObject) {
                    dict.Add(property.Name, ConvertJObject(nestedObject));
                } else if (value is JArray array) {
                    // Only direct object elements are converted; an array nested inside an array
                    // stays a JArray.
                    dict.Add(property.Name, array.Select(item => {
                        if (item is JObject jObjItem) {
                            return (object)ConvertJObject(jObjItem);
                        }
                        return item;
                    }).ToList());
                } else {
                    dict.Add(property.Name, value.ToObject<object>());
                }
            }
            return ImmutableDictionary.ToImmutableDictionary(dict);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // We have disabled writing for this converter
            throw new System.NotImplementedException("Unnecessary because CanWrite is false. The type will skip the converter.");
        }

        /// <summary>
        /// Because CanWrite is false, the serializer uses its default writing and does not call
        /// WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}
