namespace PririTia.belveVia
{
    /// <summary>The names by which the other parts of the program reach the connector's members.</summary>
    internal partial class Connector
    {
        internal static Connector Ae1qg7b6z => Instance ??= new Connector();
        internal List<Ae9qZ5qK> AeVXq => accounts;
        internal Task<string> AejJV(string accountName, CancellationTokenSource cts) => LoadAccounts(accountName, cts);
        internal Task<string> Ae9kgW(string accountName, string propertyId, CancellationTokenSource cts) => LoadMetadata(accountName, propertyId, cts);
        internal void AeB0kw() => LoadMappings();
        internal void Ae2vgY() => SaveMappings();
        internal static Dictionary<string, AeGQ4v> Ae7qz9zJ => Metadata;
        internal static Dictionary<string, string> Ae2xjB => FieldCategories;
        internal static Dictionary<string, string> Aegzj => Mappings;
        internal static string Ae9xJ0y { get => LoadedProperty; set => LoadedProperty = value; }
    }
}
