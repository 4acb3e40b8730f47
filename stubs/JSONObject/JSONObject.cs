// Stand-in for the JSONObject asset (JSONObject): parses a JSON text; an object's fields by name, a number's value in i.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    private readonly Dictionary<string, JSONObject> m_fields = new Dictionary<string, JSONObject>();

    public long i;
    public double n;
    public string str;

    public JSONObject(string json)
    {
        using (JsonDocument document = JsonDocument.Parse(json))
        {
            Read(document.RootElement);
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    private void Read(JsonElement element)
    {
        // Arrays, booleans and nulls are skipped in this stub; the JSONObject asset keeps them in
        // list, b and its type.
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    m_fields[property.Name] = new JSONObject(property.Value);
                }
                break;
            case JsonValueKind.Number:
                n = element.GetDouble();
                i = element.TryGetInt64(out long l) ? l : (long)n;
                break;
            case JsonValueKind.String:
                str = element.GetString();
                break;
        }
    }

    public JSONObject this[string key] => m_fields.TryGetValue(key, out JSONObject field) ? field : null;
}
