using System.Text.Json;

namespace PririTia.belveVia
{
    /// <summary>
    /// Reads a JSON reply into a table for the connector: row 0 holds the field names, then one
    /// row per item.
    /// </summary>
    internal class JsonDecoder
    {
        public object[,] JsonDecode(string json, string rootPath)
        {
            return JsonDecode(json, rootPath, null);
        }

        /// <summary>
        /// The items are the elements of the array under the top-level field rootPath (or the
        /// value there, or the whole reply when rootPath is empty, as one item). Inside an item, a
        /// nested field is named by its path joined with aeCore.g[335]; the elements of a nested
        /// array are numbered groups, the first without a number and then aeCore.g[538] + 1, 2, ...
        /// An item that is a plain value is one column with an empty name. A non-empty field
        /// keeps only the column of that name. Values are texts (numbers and true/false as
        /// written), null for a JSON null or a field an item lacks. Null when the text is not JSON
        /// or has no rootPath field.
        /// </summary>
        public object[,] JsonDecode(string json, string rootPath, string field)
        {
            JsonElement node;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    node = document.RootElement.Clone();
                }
                if (!string.IsNullOrEmpty(rootPath) && (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(rootPath, out node))) return null;
            }
            catch
            {
                return null;
            }

            var columns = new List<string>();
            var rows = new List<Dictionary<string, string>>();
            foreach (JsonElement item in node.ValueKind == JsonValueKind.Array ? node.EnumerateArray() : new[] { node }.AsEnumerable())
            {
                var row = new Dictionary<string, string>();
                Flatten(item, null, row);
                foreach (string name in row.Keys)
                {
                    if (!columns.Contains(name) && (string.IsNullOrEmpty(field) || name == field)) columns.Add(name);
                }
                rows.Add(row);
            }

            object[,] values = new object[rows.Count + 1, columns.Count];
            for (int c = 0; c < columns.Count; c++)
            {
                values[0, c] = columns[c];
                for (int r = 0; r < rows.Count; r++) values[r + 1, c] = rows[r].GetValueOrDefault(columns[c]);
            }
            return values;
        }

        private static void Flatten(JsonElement value, string name, Dictionary<string, string> row)
        {
            string prefix = name == null ? string.Empty : name + aeCore.g[335];
            switch (value.ValueKind)
            {
                case JsonValueKind.Object:
                    foreach (JsonProperty property in value.EnumerateObject()) Flatten(property.Value, prefix + property.Name, row);
                    break;
                case JsonValueKind.Array:
                    int index = 0;
                    foreach (JsonElement element in value.EnumerateArray())
                    {
                        Flatten(element, (name ?? string.Empty) + (index == 0 ? string.Empty : aeCore.g[538] + index), row);
                        index++;
                    }
                    break;
                case JsonValueKind.String:
                    row[name ?? string.Empty] = value.GetString();
                    break;
                case JsonValueKind.Null:
                    row[name ?? string.Empty] = null;
                    break;
                default:
                    row[name ?? string.Empty] = value.GetRawText();
                    break;
            }
        }
    }
}
