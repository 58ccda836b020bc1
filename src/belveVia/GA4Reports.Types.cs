namespace PririTia.belveVia
{
    /// <summary>A field of the report wizard's lists: its API name, display name and category.</summary>
    public class AeqxJZ
    {
        public string Id { get; }
        public string Name { get; set; }
        public string Category { get; set; }

        public AeqxJZ(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public AeqxJZ(string id, string name, string category) : this(id, name)
        {
            Category = category;
        }
    }

    /// <summary>A choice of the report wizard's drop-down lists: the key it stands for and the text shown.</summary>
    public class Item
    {
        public string Key { get; }
        public string Value { get; }

        public Item(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
