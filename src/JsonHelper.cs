/*
 * Thin wrappers over Json.NET's JsonConvert that turn JSON text into a typed object and any object
 * back into JSON text, plus two shared static strings that start empty.
 */
using Newtonsoft.Json;

// Token: 0x02000B83 RID: 2947
public static class JsonHelper
{
	// Token: 0x06004CE2 RID: 19682 RVA: 0x0018B3D0 File Offset: 0x001897D0
    public static T getObjectFromJson<T>(string jsonString) where T : new()
	{
		return JsonConvert.DeserializeObject<T>(jsonString);
	}

	// Token: 0x06004CE3 RID: 19683 RVA: 0x0013650C File Offset: 0x0013490C
    public static string getJSONFromObject(object _object)
	{
		return JsonConvert.SerializeObject(_object);
	}

	// Token: 0x04005414 RID: 21524
	public static string defaultGameData = string.Empty;

	// Token: 0x04005415 RID: 21525
	public static string defaultGameConfig = string.Empty;
}
