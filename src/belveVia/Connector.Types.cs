using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PririTia.belveVia
{
    /// <summary>A Google Analytics account with its properties.</summary>
    public class Ae9qZ5qK
    {
        public string Ae0qbBW;
        public string AeqQv5y;
        public List<AeGqY> AeBKJ;
    }

    /// <summary>A GA4 property.</summary>
    public class AeGqY
    {
        public string AeQ3b8q5v;
        public string AeqQv5y;
    }

    /// <summary>A dimension or metric of a property's metadata.</summary>
    public class AeGQ4v
    {
        public string Aeq4bYK;
        public string AeQg1kW;
        public string description;
        public string Aej0j9xk;
        public string AeQ1vJw;
        public string AeBgq;
        public string Aevv6j;

        public AeGQ4v()
        {
        }

        public AeGQ4v(string apiName, string displayName, string description, string type, string category, string field)
        {
            Aeq4bYK = apiName;
            AeQg1kW = displayName;
            this.description = description;
            Aej0j9xk = type;
            AeQ1vJw = category;
            AeBgq = field;
        }
    }

    /// <summary>A reporting data annotation, as the admin API writes it.</summary>
    public class Aex3q8b
    {
        public string title { get; set; }
        public string description { get; set; }
        public string color { get; set; }
        public AeAnnotationDate annotationDate { get; set; }
        public AeAnnotationDateRange annotationDateRange { get; set; }

        [JsonPropertyName("systemGenerated")]
        public bool Aew1jZ { get; set; }
    }

    /// <summary>A date of an annotation; a zero part matches any.</summary>
    public class AeAnnotationDate
    {
        public int year { get; set; }
        public int month { get; set; }
        public int day { get; set; }
    }

    public class AeAnnotationDateRange
    {
        public AeAnnotationDate startDate { get; set; }
        public AeAnnotationDate endDate { get; set; }
    }

    /// <summary>A page of annotations.</summary>
    public class Aej6y3v
    {
        public string nextPageToken { get; set; }
        public List<Aex3q8b> reportingDataAnnotations { get; set; }
    }

    /// <summary>The dictionary a decoded JSON object is read into.</summary>
    public class AekyX<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    /// <summary>Reads JSON into Hashtable (objects), ArrayList (arrays), double, string, bool and null.</summary>
    public static class Aeq3ww4q
    {
        public static object AeQzbB(string json)
        {
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (var property in element.EnumerateObject()) table[property.Name] = Read(property.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (var item in element.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
