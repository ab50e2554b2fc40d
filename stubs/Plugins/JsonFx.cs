// Stand-in for JsonFx 1.x's JsonReader/JsonWriter (here in namespace JsonFx), handing on to Newtonsoft.Json: public
// fields and read-write properties by name (as JsonFx, read-only properties only of anonymous types), enums as numbers; untyped values come back as plain string, long, double, bool,
// Dictionary<string, object> and List<object>.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx {
	public class JsonReader {
		internal static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings {
			DateParseHandling = DateParseHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ContractResolver = new FieldsAndPropertiesResolver(),
			Converters = { new PlainObjectConverter() }
		};

		readonly string m_input;

		public JsonReader(string i_input) {
			m_input = i_input;
		}

		public object Read(Type i_expectedType, bool i_typeIsHint) {
			return JsonConvert.DeserializeObject(m_input, i_expectedType ?? typeof(object), s_settings);
		}

		public static T Deserialize<T>(string i_value) {
			return (T)new JsonReader(i_value).Read(typeof(T), false);
		}

		internal static object ToPlain(JToken i_token) {
			switch (i_token.Type) {
				case JTokenType.Object:
					return ((JObject)i_token).Properties().ToDictionary(l => l.Name, l => ToPlain(l.Value));
				case JTokenType.Array:
					return i_token.Select(ToPlain).ToList();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)i_token).Value;
			}
		}

		class FieldsAndPropertiesResolver : DefaultContractResolver {
			protected override IList<JsonProperty> CreateProperties(Type i_type, MemberSerialization i_memberSerialization) {
				IList<JsonProperty> l_props = base.CreateProperties(i_type, i_memberSerialization);
				return i_type.Name.StartsWith("<>") ? l_props : l_props.Where(l => l.Writable).ToList();
			}
		}

		class PlainObjectConverter : JsonConverter {
			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type i_type) {
				return i_type == typeof(object);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader i_reader, Type i_type, object i_existing, JsonSerializer i_serializer) {
				return ToPlain(JToken.Load(i_reader));
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter i_writer, object i_value, JsonSerializer i_serializer) {
				throw new NotSupportedException();
			}
		}
	}

	public class JsonWriter {
		public static string Serialize(object i_value) {
			return JsonConvert.SerializeObject(i_value, JsonReader.s_settings);
		}
	}
}
