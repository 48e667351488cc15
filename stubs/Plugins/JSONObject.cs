// Stands in for the JSONObject asset (a small JSON reader, global namespace): hands on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

public class JSONObject
{
    private readonly JToken token;

    public JSONObject(string json) : this(JToken.Parse(json))
    {
    }

    private JSONObject(JToken token)
    {
        this.token = token;
    }

    public float f
    {
        get { return (float)token; }
    }

    public string str
    {
        get { return (string)token; }
    }

    public bool HasField(string name)
    {
        JObject obj = token as JObject;
        return obj != null && obj[name] != null;
    }

    public JSONObject GetField(string name)
    {
        return HasField(name) ? new JSONObject(token[name]) : null;
    }
}
