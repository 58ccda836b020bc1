// Stand-in for the licence server, which is not available here: it refuses every licence.
namespace PririTia
{
    /// <summary>The licence server's answer to a check: always a refusal.</summary>
    public static class LicenceServer
    {
        public static Task<string> CheckAsync(string licence, string product, CancellationToken token)
        {
            return Task.FromResult("The licence server refused the licence of " + product + ".");
        }
    }
}
