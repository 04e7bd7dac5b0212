// Stand-in for JsonFx 1.x's static JsonReader, which no registry serves: hands on to Newtonsoft.Json.
// String fields keep the server's text as sent (no date parsing); a field the JSON lacks stays null.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerSettings _Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, _Settings);
		}
	}
}
