namespace PririTia.belveVia
{
    /// <summary>
    /// The name every caller uses for the account store: each member hands the call to the
    /// GoogleAccountStore member that does the job.
    /// </summary>
    internal static class Ae1qJ9xK
    {
        internal static Task<List<string>> Aexbb() => GoogleAccountStore.GetAccountsAsync();
        internal static Task<bool> Ae2qZX(string account) => GoogleAccountStore.IsLinkedAsync(account);
        internal static Task<bool> Ae4gJ1g(string account) => GoogleAccountStore.IsLinkedAsync(account);
        internal static Task<string> Aeqkv(string account, bool forceRefresh, CancellationTokenSource cts) => GoogleAccountStore.GetAccessTokenAsync(account, forceRefresh, cts);
        internal static Task<string> AeQky(string key) => GoogleAccountStore.GetValueAsync(key);
        internal static Task<string> AeXBW(string account, Dictionary<string, string> response) => GoogleAccountStore.SaveTokensAsync(account, response);
        internal static Task<bool> Aej4wz(string account) => GoogleAccountStore.DeleteAccountAsync(account);
        internal static Task<string> Aeqk8b() => GoogleAccountStore.GetDefaultAccountAsync();
        internal static Task<bool> AeqkW(string account) => GoogleAccountStore.SetDefaultAccountAsync(account);
        internal static Dictionary<string, string> Aeq9k9q() => GoogleAccountStore.BuildAuthorizationRequest();
        internal static Task<Dictionary<string, string>> AekZ(Dictionary<string, string> request, CancellationTokenSource cts) => GoogleAccountStore.CompleteAuthorizationAsync(request, cts);
        internal static Task<string> Ae2jj4g(Dictionary<string, string> tokens, CancellationTokenSource cts) => GoogleAccountStore.GetUserInfoAsync(tokens, cts);
        internal static bool Ae2jbG => GoogleAccountStore.UrlEncodeMode;
    }
}
