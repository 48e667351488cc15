/*
 * Thin wrappers over Json.NET's JsonConvert that turn JSON text into a typed object and any object
 * back into JSON text, plus two shared static strings that start empty.
 */
using Newtonsoft.Json;

public static class JsonHelper
{
    public static T getObjectFromJson<T>(string jsonString) where T : new()
	{
		return JsonConvert.DeserializeObject<T>(jsonString);
	}

    public static string getJSONFromObject(object _object)
	{
		return JsonConvert.SerializeObject(_object);
	}

	public static string defaultGameData = string.Empty;

	public static string defaultGameConfig = string.Empty;
}
