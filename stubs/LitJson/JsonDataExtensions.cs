// Stand-in for the lab maker's additions to LitJson: typed reads of a JsonData value.
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
    public static class JsonDataExtensions
    {
        extension(JsonData data)
        {
            public string AsString => data.IsString ? (string)data : data.ToString();

            public int AsInt => data.IsInt ? (int)data : data.IsLong ? (int)(long)data : (int)ToNumber(data);

            public float AsFloat => (float)ToNumber(data);

            public bool AsBool => data.IsBoolean ? (bool)data : data.IsString ? bool.Parse((string)data) : ToNumber(data) != 0;

            // The members of a JSON object by key, in their order; null for other values.
            public IDictionary<string, JsonData> Inst_object
            {
                get
                {
                    if (!data.IsObject)
                    {
                        return null;
                    }
                    var members = new Dictionary<string, JsonData>();
                    foreach (var key in data.Keys)
                    {
                        members[key] = data[key];
                    }
                    return members;
                }
            }
        }

        // Ints, longs and doubles all read as numbers; text is parsed.
        private static double ToNumber(JsonData data)
        {
            if (data.IsInt)
            {
                return (int)data;
            }
            if (data.IsLong)
            {
                return (long)data;
            }
            if (data.IsDouble)
            {
                return (double)data;
            }
            if (data.IsBoolean)
            {
                return (bool)data ? 1 : 0;
            }
            return double.Parse((string)data, CultureInfo.InvariantCulture);
        }
    }
}
