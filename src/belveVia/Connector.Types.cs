/*
 * Data shapes for Google Analytics accounts, GA4 properties, metadata fields and reporting data
 * annotations, plus a reader that turns a JSON text into untyped Hashtable, ArrayList and scalar
 * values. The annotation classes use lowercase property names, and System.Text.Json matches names
 * case-sensitively by default, so these names bind directly to the API's camelCase keys. AeQzbB
 * parses the text once and then walks the tree recursively through Read.
 */
using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PririTia.belveVia
{
    /// <summary>A Google Analytics account with its properties.</summary>
    public class AnalyticsAccount
    {
        public string Id;
        public string Name;
        public List<AnalyticsProperty> Properties;
    }

    /// <summary>A GA4 property.</summary>
    public class AnalyticsProperty
    {
        public string Id;
        public string Name;
    }

    /// <summary>A dimension or metric of a property's metadata.</summary>
    public class MetadataField
    {
        public string ApiName;
        public string DisplayName;
        public string description;
        public string Type;
        public string Category;
        public string AeBgq;
        public string Aevv6j;

        public MetadataField()
        {
        }

        /// <summary>
        /// Copies the six arguments into their fields, with the last one going to AeBgq. Aevv6j is
        /// not set here and stays null.
        /// </summary>
        public MetadataField(string apiName, string displayName, string description, string type, string category, string field)
        {
            ApiName = apiName;
            DisplayName = displayName;
            this.description = description;
            Type = type;
            Category = category;
            AeBgq = field;
        }
    }

    /// <summary>A reporting data annotation, as the admin API writes it.</summary>
    public class Annotation
    {
        public string title { get; set; }
        public string description { get; set; }
        public string color { get; set; }
        public AnnotationDate annotationDate { get; set; }
        public AnnotationDateRange annotationDateRange { get; set; }

        /// <summary>
        /// The attribute names the JSON key explicitly because this property is PascalCase while
        /// the key is camelCase.
        /// </summary>
        [JsonPropertyName("systemGenerated")]
        public bool SystemGenerated { get; set; }
    }

    /// <summary>A date of an annotation; a zero part matches any.</summary>
    public class AnnotationDate
    {
        public int year { get; set; }
        public int month { get; set; }
        public int day { get; set; }
    }

    public class AnnotationDateRange
    {
        public AnnotationDate startDate { get; set; }
        public AnnotationDate endDate { get; set; }
    }

    /// <summary>A page of annotations.</summary>
    public class AnnotationPage
    {
        public string nextPageToken { get; set; }
        public List<Annotation> reportingDataAnnotations { get; set; }
    }

    /// <summary>Reads JSON into Hashtable (objects), ArrayList (arrays), double, string, bool and null.</summary>
    public static class Aeq3ww4q
    {
        public static object AeQzbB(string json)
        {
            try
            {
                // The document is disposed when the block ends, so Read has to copy every value
                // out into new objects before returning, and it does.
                using (var document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch
            {
                // Any parse error gives null. A text whose root is JSON null also gives null, so
                // callers cannot tell the two cases apart.
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    // Assigning through the indexer means a repeated key keeps its last value, and
                    // keys compare case-sensitively.
                    foreach (var property in element.EnumerateObject()) table[property.Name] = Read(property.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (var item in element.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.Number:
                    // Every number becomes a double, so 3 reads back as 3.0 and integers beyond
                    // 2^53 lose exactness.
                    return element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // Reached for Null and Undefined, giving null.
                    return null;
            }
        }
    }
}
