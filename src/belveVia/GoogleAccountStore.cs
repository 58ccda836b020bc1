/*
 * Keeps one process-wide cache of key/value entries loaded from a database service, and uses it to
 * manage OAuth accounts. An account's access token sits under the account name, and that account's
 * extra values sit under the name plus one of six suffixes. A leading '*' on an account key marks
 * the default account, so lookups try the plain form first and then the '*' form. The account
 * methods fill the settings through Initialize on first use and load the cache when it is empty,
 * and after each database write they reload the whole cache. Sign-in runs
 * BuildAuthorizationRequest, then CompleteAuthorizationAsync, which calls ExchangeCodeAsync and
 * checks the granted scopes, then GetUserInfoAsync and SaveTokensAsync; the refreshing
 * GetAccessTokenAsync later renews the token through PostFormAsync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace PririTia.belveVia
{
    /// <summary>
    /// All members are static, so every caller in the process shares one cache, one set of client
    /// settings and the three flags at the end of the class.
    /// </summary>
    internal class GoogleAccountStore
    {
        /// <summary>
        /// Replaced as a whole on every reload rather than edited in place, so a reference taken
        /// before a write goes stale. A count of zero is what triggers a load, so an empty store is
        /// queried again on every call.
        /// </summary>
        internal static Dictionary<string, string> StoredValues = new Dictionary<string, string>();

        /// <summary>
        /// A null value here means Initialize has not yet run. Any key ending with one of these
        /// suffixes is an extra entry for an account, not an account itself.
        /// </summary>
        private static List<string> KeySuffixes { get; set; }
        private static string AuthorizeUrl { get; set; }
        private static string TokenUrl { get; set; }
        private static string UserInfoUrl { get; set; }
        private static string ClientId { get; set; }
        private static string ClientSecret { get; set; }
        private static string Scopes { get; set; }

        /// <summary>
        /// Reads every setting from the aeCore.g string table, entries 355 to 372, and has to run
        /// before any field below is used. Entry 355 is the suffix under which expiry times are
        /// stored, 356 the suffix for the value sent when refreshing, and 360 the suffix for the
        /// user-info field that SaveTokensAsync keeps.
        /// </summary>
        private static void Initialize()
        {
            // The token methods build keys from aeCore.g[355], [356] and [360] directly rather
            // than through this list, so those entries must stay among the six suffixes or
            // GetAccountsAsync would list the extra entries as accounts.
            KeySuffixes = new List<string>() { aeCore.g[355], aeCore.g[356], aeCore.g[357], aeCore.g[358], aeCore.g[359], aeCore.g[360] };

            // Stored exactly as joined; every place that sends it first passes it through
            // aeCore.Aeq1z7ky.
            ClientId = aeCore.g[361] + aeCore.g[362] + aeCore.g[363] + aeCore.g[364] + aeCore.g[365];

            ClientSecret = aeCore.g[366] + aeCore.g[367] + aeCore.g[368];

            // The scope string is space-separated. CompleteAuthorizationAsync splits it on ' ' to
            // compare it with the granted scopes, but only entries that contain aeCore.g[335] are
            // checked there.
            Scopes = aeCore.g[369] + " openid email";

            AuthorizeUrl = aeCore.g[370];
            TokenUrl = aeCore.g[371];
            UserInfoUrl = aeCore.g[372];
        }

        /// <summary>
        /// Returns each cache key that ends with none of the suffixes, sorted. A default account
        /// keeps its '*' in the list, so callers may have to strip it.
        /// </summary>
        internal static async Task<List<string>> GetAccountsAsync()
        {
            // Repeated at the top of each account method because any one of them may be the first
            // call in the process.
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            List<string> accounts = new List<string>();
            // Example: keys "a", "a" + aeCore.g[355] and "*b" give the list "*b" and "a", because
            // the suffix entry is dropped.
            foreach (string key in StoredValues.Keys)
            {
                bool isSuffixKey = false;
                // The first matching suffix is enough to exclude the key.
                foreach (string suffix in KeySuffixes)
                {
                    if (key.EndsWith(suffix))
                    {
                        isSuffixKey = true;
                        break;
                    }
                }
                if (!isSuffixKey)
                {
                    accounts.Add(key);
                }
            }
            accounts.Sort();
            return accounts;
        }

        /// <summary>
        /// True only when the account key, in either form, holds a non-empty value. The expiry
        /// entry is not consulted, so an account whose token has expired still counts as linked.
        /// </summary>
        internal static async Task<bool> IsLinkedAsync(string account)
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            // Checked after the cache load, so even an empty argument can cause a database read.
            if (string.IsNullOrEmpty(account)) return false; // don't know which account

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            string token = null;
            // If both "x" and "*x" exist, the plain form wins here and in every other lookup.
            if (StoredValues.ContainsKey(acc)) token = StoredValues[acc];
            else if (StoredValues.ContainsKey("*" + acc)) token = StoredValues["*" + acc];

            if (string.IsNullOrEmpty(token)) return false; // not linked

            return true;
        }

        /// <summary>
        /// Works only from the cache and never contacts the token endpoint. It returns the stored
        /// token, or null when that token must be renewed; the overload with forceRefresh does the
        /// renewal.
        /// </summary>
        internal static async Task<string> GetAccessTokenAsync(string account)
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            if (string.IsNullOrEmpty(account)) return null; // don't know which account

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            string token = null;
            if (StoredValues.ContainsKey(acc)) token = StoredValues[acc];
            else if (StoredValues.ContainsKey("*" + acc)) token = StoredValues["*" + acc];

            string expiry = null;
            // Both extra values are passed through aeCore.Aeq1z7ky before use, matching
            // SaveTokensAsync, which writes them through aeCore.AeqZ3kw.
            if (StoredValues.ContainsKey(acc + aeCore.g[355])) expiry = aeCore.Aeq1z7ky(StoredValues[acc + aeCore.g[355]]);

            string authCode = null;
            if (StoredValues.ContainsKey(acc + aeCore.g[356])) authCode = aeCore.Aeq1z7ky(StoredValues[acc + aeCore.g[356]]);

            // Cases: no expiry and a stored code gives null; no expiry and no code keeps the
            // token; an expiry for which Connector.Ae9bXX returns true gives null; any other
            // expiry keeps the token.
            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(authCode)) token = null; // force refresh
            }
            else if (Connector.Ae9bXX(expiry))
            {
                token = null; // force refresh
            }

            return token;
        }

        /// <summary>
        /// Applies the same staleness rules as the cache-only overload, and then, if the token is
        /// empty and a refresh value is stored, posts a form to TokenUrl and saves the new token
        /// and expiry. With no stored refresh value, a stale token comes back as null.
        /// </summary>
        internal static async Task<string> GetAccessTokenAsync(string account, bool forceRefresh, CancellationTokenSource cts)
        {
            if (KeySuffixes == null) Initialize();

            // Cancellation is checked before anything is loaded, so a cancelled call reads nothing
            // from the database.
            if (cts.IsCancellationRequested) return null;

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            if (string.IsNullOrEmpty(account)) return null; // don't know which account

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            string token = null;
            if (StoredValues.ContainsKey(acc)) token = StoredValues[acc];
            else if (StoredValues.ContainsKey("*" + acc)) token = StoredValues["*" + acc];

            string expiry = null;
            if (StoredValues.ContainsKey(acc + aeCore.g[355])) expiry = aeCore.Aeq1z7ky(StoredValues[acc + aeCore.g[355]]);

            string authCode = null;
            if (StoredValues.ContainsKey(acc + aeCore.g[356])) authCode = aeCore.Aeq1z7ky(StoredValues[acc + aeCore.g[356]]);

            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(authCode)) token = null; // force refresh
            }
            else if (Connector.Ae9bXX(expiry))
            {
                token = null; // force refresh
            }

            // Applied after the staleness checks, so forceRefresh clears even a token that is
            // still current.
            if (forceRefresh) token = null; // force refresh

            if (string.IsNullOrEmpty(token))
            {
                string encodedCode = null;
                // The raw stored value is read here, so the emptiness test checks the stored form,
                // and the value is only passed through aeCore.Aeq1z7ky when it goes into the form.
                if (StoredValues.ContainsKey(acc + aeCore.g[356])) encodedCode = StoredValues[acc + aeCore.g[356]];

                if (!string.IsNullOrEmpty(encodedCode))
                {
                    // The first field's value is the same string as the second field's name.
                    // PostFormAsync joins these pairs without URL-encoding, so every value has to
                    // be form-safe as it stands.
                    Dictionary<string, string> form = new Dictionary<string, string>();
                    form.Add(aeCore.g[373], aeCore.g[374]);
                    form.Add(aeCore.g[374], aeCore.Aeq1z7ky(encodedCode));
                    form.Add(aeCore.g[375], aeCore.Aeq1z7ky(ClientId));
                    // The secret field is left out when the secret is empty, which is unlike
                    // ExchangeCodeAsync, where it is always sent.
                    if (!string.IsNullOrEmpty(ClientSecret)) form.Add(aeCore.g[376], aeCore.Aeq1z7ky(ClientSecret));

                    Dictionary<string, string> response = await PostFormAsync(TokenUrl, form, cts).ConfigureAwait(false);
                    // The new token is written only if the account key already exists in one of
                    // its two forms. Otherwise it is returned but not stored.
                    if (response.ContainsKey(aeCore.g[377]))
                    {
                        token = aeCore.AeqZ3kw(response[aeCore.g[377]]);

                        if (StoredValues.ContainsKey(acc)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc, token);
                        else if (StoredValues.ContainsKey("*" + acc)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX("*" + acc, token);
                    }

                    // This value is the expiry time PostFormAsync computed from the seconds in the
                    // reply, and it is stored under the same suffix that the staleness check
                    // reads.
                    if (response.ContainsKey(aeCore.g[378]))
                    {
                        await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc + aeCore.g[355], aeCore.AeqZ3kw(response[aeCore.g[378]]));
                    }
                    // If PostFormAsync returned only an error entry, nothing is written, the cache
                    // is still reloaded, and the method returns null.
                    StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
                }
            }
            return token;
        }

        /// <summary>
        /// Looks up a raw stored value, trying the key without any leading '*' first and then the
        /// '*'-marked form. Nothing is decoded.
        /// </summary>
        internal static async Task<string> GetValueAsync(string key)
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            // Unlike SetValueAsync, this strips a leading '*' first, so "*k" and "k" find the same
            // entry.
            if (key.StartsWith('*')) key = key.Substring(1); // key might start with '*'
            if (StoredValues.ContainsKey(key)) return StoredValues[key];
            if (StoredValues.ContainsKey("*" + key)) return StoredValues["*" + key];
            return null;
        }

        /// <summary>
        /// Updates whichever form of the key already exists, so a '*'-marked entry keeps its
        /// default marker. A key not found in either form is created exactly as passed. The method
        /// returns true in every case that does not throw.
        /// </summary>
        internal static async Task<bool> SetValueAsync(string key, string value)
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            if (StoredValues.ContainsKey(key)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(key, value);
            else if (StoredValues.ContainsKey("*" + key)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX("*" + key, value);
            else await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(key, value);
            StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            return true;
        }

        /// <summary>
        /// The token is written to the existing form of the account key; a new account is written
        /// under the argument as given, so "*me" creates a default-marked key. The extra entries
        /// always use the name without '*'. Example: for a new "*me", the token goes under "*me"
        /// and the expiry under "me" + aeCore.g[355].
        /// </summary>
        internal static async Task<string> SaveTokensAsync(string account, Dictionary<string, string> response) // returns the access token
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            string token = null;
            if (response.ContainsKey(aeCore.g[377]))
            {
                token = aeCore.AeqZ3kw(response[aeCore.g[377]]);

                if (StoredValues.ContainsKey(acc)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc, token);
                else if (StoredValues.ContainsKey("*" + acc)) await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX("*" + acc, token);
                else await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(account, token);
            }
            
            // aeCore.g[378] carries the expiry time that PostFormAsync or ExchangeCodeAsync
            // derived from the reply, not the raw seconds.
            if (response.ContainsKey(aeCore.g[378]))
            {
                await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc + aeCore.g[355], aeCore.AeqZ3kw(response[aeCore.g[378]]));
            }

            // This stored value is what the refreshing GetAccessTokenAsync later reads back and
            // sends to the token endpoint.
            if (response.ContainsKey(aeCore.g[374]))
            {
                await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc + aeCore.g[356], aeCore.AeqZ3kw(response[aeCore.g[374]]));
            }

            // When GetUserInfoAsync has already run on the same dictionary, this field is the one
            // it copied in and returned.
            if (response.ContainsKey(aeCore.g[8]))
            {
                await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(acc + aeCore.g[360], aeCore.AeqZ3kw(response[aeCore.g[8]]));
            }

            StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();

            // This runs after the token is written and the cache reloaded, so the rename finds the
            // account's key with its new value and clears the '*' from any other account.
            if (account.StartsWith('*')) await SetDefaultAccountAsync(account); // rename account to be marked as default - account might already start with '*'

            return token;
        }

        /// <summary>
        /// Removes the account key, with or without '*', and its suffix entries. The result says
        /// whether the account key itself was present.
        /// </summary>
        internal static async Task<bool> DeleteAccountAsync (string account) // delete account
        {
            // Suffix entries are matched on the name without '*', so they are removed whether or
            // not the account key itself is present.
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            bool found = false;

            // The loop walks the cached snapshot while deleting in the database. The cache is not
            // touched until the reload afterwards, so the enumeration stays valid.
            foreach (string key in StoredValues.Keys)
            {
                // Blank keys are skipped so that, with a blank account name, a blank key is not
                // taken for the account or for a suffix match.
                if (string.IsNullOrWhiteSpace(key))
                {
                    continue;
                }

                if (key == "*" + acc)
                {
                    found = true;
                    await aeCore.Ae0q6bv5g.DatabaseService.AeVV8q(key);
                    // don't return, clean up the related entries too
                }
                else if (key == acc)
                {
                    // don't return, clean up the related entries too
                    found = true;
                    await aeCore.Ae0q6bv5g.DatabaseService.AeVV8q(key);
                }
                else
                {
                    foreach (string ex in KeySuffixes)
                    {
                        if (key == acc + ex)
                        {
                            await aeCore.Ae0q6bv5g.DatabaseService.AeVV8q(key);
                            break;
                        }
                    }
                }
            }

            StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();

            return found;
        }

        /// <summary>
        /// Returns the first '*'-marked key in the cache's enumeration order, without the '*'. If
        /// there is none, the alphabetically first account is marked as default in the database and
        /// returned. With no accounts it returns null.
        /// </summary>
        internal static async Task<string> GetDefaultAccountAsync() // get default account (no error checks that the account name is truly valid)
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            foreach (string key in StoredValues.Keys)
            {
                if (key.StartsWith('*')) return key.Substring(1);
            }

            // assume multiple accounts and pick 1st one alphabetically
            List<string> accounts = await GetAccountsAsync();
            // Example: accounts "b" and "a" with no marker give the list "a", "b". "a" is renamed
            // to "*a" in the database, and "a" is returned.
            if (accounts.Count > 0)
            {
                await SetDefaultAccountAsync(accounts[0]);
                return accounts[0];
            }
            return null;
        }

        /// <summary>
        /// Makes the given account the only '*'-marked key. It adds the marker to the plain key and
        /// strips it from every other marked key. Suffix entries carry no '*' and are left alone.
        /// It returns false when the account is absent in both forms, but even then it clears any
        /// existing marker.
        /// </summary>
        internal static async Task<bool> SetDefaultAccountAsync (string account) // mark as default account
        {
            if (KeySuffixes == null) Initialize();

            if (StoredValues.Count == 0)
            {
                StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            }

            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1); // account might start with '*'

            bool found = false;
            foreach (string key in StoredValues.Keys)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    continue;
                }

                // Already marked: nothing is written, but the loop keeps going so that other
                // marked keys are still stripped.
                if (key == "*" + acc)
                {
                    found = true;
                    // don't return, may have other accounts to rename without '*'
                }
                else if (key == acc)
                {
                    // The new key is written before the old one is deleted, so the token is
                    // present in the database throughout the rename.
                    await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX("*" + acc, StoredValues[key]);
                    await aeCore.Ae0q6bv5g.DatabaseService.AeVV8q(acc);
                    // don't return, may have other accounts to rename without '*'
                    found = true;
                }
                else if (key.StartsWith('*'))
                {
                    // Example: with keys "*a" and "b", calling this for "b" rewrites "*a" as "a"
                    // and "b" as "*b".
                    await aeCore.Ae0q6bv5g.DatabaseService.Ae4y8xX(key.Substring(1), StoredValues[key]);
                    await aeCore.Ae0q6bv5g.DatabaseService.AeVV8q(key);
                }
            }


            // The renames have changed keys rather than values, so the whole cache must be
            // reloaded for later lookups to see the new names.
            StoredValues = await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB();
            return found;
        }

        /// <summary>
        /// Builds the authorization URL and returns it together with what
        /// CompleteAuthorizationAsync needs later: the redirect under aeCore.g[384], the state
        /// under [388], the verifier under [390] and the URL under [391]. If aeCore.AeVb0w gives no
        /// redirect, the dictionary comes back empty, and passing it on would make
        /// CompleteAuthorizationAsync throw when it reads the redirect.
        /// </summary>
        internal static Dictionary<string, string> BuildAuthorizationRequest()
        {
            // ClientId is tested here instead of KeySuffixes; both are filled by the same
            // Initialize call.
            if (string.IsNullOrEmpty(ClientId)) Initialize();

            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { aeCore.g[375], aeCore.Aeq1z7ky(ClientId) },
                { aeCore.g[379], Scopes },
                { aeCore.g[380], aeCore.g[381] },
                { aeCore.g[382], aeCore.g[383] }
            };

            Dictionary<string, string> result = new Dictionary<string, string>();
            // State and verifier are generated whether or not UseState and UsePkce are set. The
            // URL carries only the challenge derived from the verifier, and the verifier itself is
            // kept for ExchangeCodeAsync.
            string state = aeCore.Ae5vQV(32);
            string verifier = aeCore.Ae5vQV(32);
            string challenge = aeCore.AeJk0j(aeCore.Aeq2gXJ(verifier));
            string redirectUri = aeCore.AeVb0w();
            if (string.IsNullOrEmpty(redirectUri)) return result;
            result.Add(aeCore.g[384], redirectUri);

            StringBuilder url = new StringBuilder(AuthorizeUrl);
            url.Append(aeCore.g[385]);
            url.Append(aeCore.g[386]).Append(aeCore.UrlEncode(redirectUri, UrlEncodeMode));
            // Each parameter is appended with a leading '&' and its value URL-encoded with
            // UrlEncodeMode. Only the redirect follows AuthorizeUrl and aeCore.g[385] directly.
            foreach (string key in parameters.Keys)
            {
                url.Append('&').Append(key);
                url.Append('=').Append(aeCore.UrlEncode(parameters[key], UrlEncodeMode));
            }

            if (UseState)
            {
                url.Append(aeCore.g[387]).Append(aeCore.UrlEncode(state, UrlEncodeMode));
                result.Add(aeCore.g[388], state);
            }
            if (UsePkce)
            {
                url.Append(aeCore.g[389]).Append(aeCore.UrlEncode(challenge, UrlEncodeMode));
                result.Add(aeCore.g[390], verifier);
            }
            result.Add(aeCore.g[391], url.ToString());
            return result;
        }

        /// <summary>
        /// Waits for the query collection from aeCore.AeQ2x0g, checks it for an error and a state
        /// mismatch, and exchanges the code for tokens. It then checks the granted scopes. Every
        /// failure is reported as an aeCore.g[392] entry in the returned dictionary rather than
        /// thrown. aeCore.Ae9vbY runs on each exit from the try block that does not throw.
        /// </summary>
        internal static async Task<Dictionary<string, string>> CompleteAuthorizationAsync(Dictionary<string, string> request, CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(); // returns either returned data or an error message

            if (cts.IsCancellationRequested) return result;

            string redirectUri = request[aeCore.g[384]];
            string state = null;
            if (request.ContainsKey(aeCore.g[388])) state = request[aeCore.g[388]];
            string codeVerifier = null;
            if (request.ContainsKey(aeCore.g[390])) codeVerifier = request[aeCore.g[390]];

            // Both values are passed through aeCore.Aeq1z7ky here, and ExchangeCodeAsync then
            // URL-encodes them. The secret is included even when it is empty.
            Dictionary<string, string> clientValues = new Dictionary<string, string>()
            {
                { aeCore.g[375], aeCore.Aeq1z7ky(ClientId) },
                { aeCore.g[376], aeCore.Aeq1z7ky(ClientSecret) }
            };

            string err = null;
            try
            {
                NameValueCollection query = await aeCore.AeQ2x0g(cts).ConfigureAwait(false);

                if (cts.IsCancellationRequested)
                {
                    aeCore.Ae9vbY();
                    result.Add(aeCore.g[392], aeCore.g[0]);
                    return result;
                }

                // A null collection means aeCore.AeQ2x0g reported a failure, which is turned into
                // a '!'-prefixed error entry.
                if (query == null) // error occurred
                {
                    aeCore.Ae9vbY();
                    result.Add(aeCore.g[392], "!Error " + aeCore.g[393]);
                    return result;
                }

                string error = query[aeCore.g[392]];
                if (!string.IsNullOrEmpty(error)) // error occurred
                {
                    string errorDescription = query[aeCore.g[394]];
                    aeCore.Ae9vbY();
                    result.Add(aeCore.g[392], "!" + error + " " + errorDescription);
                    return result;
                }

                string code = query[aeCore.g[395]];
                // The returned state is compared only when a state was stored. A mismatch clears
                // the code, so it ends in the same error as a missing code.
                if (!string.IsNullOrEmpty(state))
                {
                    string returnedState = query[aeCore.g[388]];
                    if (returnedState != state) code = null;
                }

                if (string.IsNullOrEmpty(code))
                {
                    err = aeCore.g[396];
                }
                else
                {
                    // The result is replaced by the exchange result, which may already hold its
                    // own aeCore.g[392] error.
                    result = await ExchangeCodeAsync(code, redirectUri, codeVerifier, TokenUrl, clientValues, UrlEncodeMode, cts).ConfigureAwait(false);
                    if (cts.IsCancellationRequested) err = aeCore.g[0];
                }
                aeCore.Ae9vbY();

            }
            catch (Exception e)
            {
                result.Add(aeCore.g[392], aeCore.g[397] + e?.Message);
            }

            // Cancellation overrides every other outcome: the result is reduced to a single error
            // entry, even if tokens were received.
            if (cts.IsCancellationRequested)
            {
                result.Clear();
                result.Add(aeCore.g[392], aeCore.g[398]);
                return result;
            }

            // An error set in the try block is added only if the exchange did not already report
            // one, so the first error is kept.
            if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.g[392]))
            {
                result.Add(aeCore.g[392], err);
            }

            if (result.ContainsKey(aeCore.g[392]))
            {
                return result;
            }

            // A reply without an access token counts as a failure even when it carries no error of
            // its own.
            if (!result.ContainsKey(aeCore.g[377]))
            {
                err = aeCore.g[399];
                result.Add(aeCore.g[392], err);
                return result;
            }

            // Asks aeCore.g[400] for information about the token. Any failure leaves tokenInfo
            // empty, and then the scope check below is skipped entirely.
            string accessToken = result[aeCore.g[377]];
            Dictionary<string, string> tokenInfo = new Dictionary<string, string>();
            try
            {
                string url = aeCore.g[400] + accessToken;
                string token = aeCore.AeqZ3kw(result[aeCore.g[377]]);
                string json = await aeCore.AeQk2x3g("GET", url, token, null, null, null, false, 100, cts);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(json) && !json.StartsWith('!'))
                    {
                        Dictionary<string, object> values = aeCore.Ae3qqvb(json);
                        foreach (string key in values.Keys)
                        {
                            tokenInfo.Add(key, values[key].ToString());
                        }
                    }
                }
            }
            catch
            {
            }

            // Each requested entry containing aeCore.g[335] must appear as a substring of the
            // granted scopes. For a missing entry A + aeCore.g[335] + B, the message wraps B, and
            // only the first missing entry is reported.
            if (tokenInfo.ContainsKey(aeCore.g[379]))
            {
                string grantedScopes = tokenInfo[aeCore.g[379]];
                if (string.IsNullOrEmpty(grantedScopes))
                {
                    err = aeCore.g[401];
                    result.Add(aeCore.g[392], err);
                    return result;
                }

                string[] requestedScopes = Scopes.Split(' ');
                foreach (string requested in requestedScopes)
                {
                    if (requested.Contains(aeCore.g[335]) && !grantedScopes.Contains(requested))
                    {
                        string scopeName = requested.Substring(requested.LastIndexOf(aeCore.g[335]) + 1);
                        err = aeCore.g[402] + scopeName + aeCore.g[403];
                        result.Add(aeCore.g[392], err);
                        break;
                    }
                }
            }

            // On a scope failure the tokens stay in the result next to the error entry, so callers
            // must test for aeCore.g[392] before using them.
            return result;
        }

        /// <summary>
        /// Fetches UserInfoUrl with the access token passed through aeCore.AeqZ3kw, and copies
        /// every non-null field into the caller's tokens dictionary. It returns the aeCore.g[8]
        /// field, or null if there is no token, the request fails, or the call is cancelled.
        /// Request and parse errors are swallowed.
        /// </summary>
        internal static async Task<string> GetUserInfoAsync(Dictionary<string, string> tokens, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;

            string userValue = null;
            if (tokens.ContainsKey(aeCore.g[377]))
            {
                Dictionary<string, string> userInfo = new Dictionary<string, string>();
                string token = aeCore.AeqZ3kw(tokens[aeCore.g[377]]);
                try
                {
                    string json = await aeCore.AeQk2x3g("GET", UserInfoUrl, token, null, null, null, false, 100, cts).ConfigureAwait(false);
                    if (!cts.IsCancellationRequested)
                    {
                        if (!string.IsNullOrEmpty(json) && !json.StartsWith('!'))
                        {
                            Dictionary<string, object> response = aeCore.Ae3qqvb(json);
                            foreach (string key in response.Keys)
                            {
                                if (response[key] == null)
                                {
                                    continue;
                                }

                                userInfo.Add(key, response[key].ToString());
                            }
                        }
                    }
                }
                catch
                {
                }

                foreach (string key in userInfo.Keys)
                {
                    // The caller's dictionary is modified in place. A field whose name is already
                    // a key in tokens makes Add throw.
                    tokens.Add(key, userInfo[key]);
                    if (key == aeCore.g[8]) userValue = userInfo[key];
                }
            }
            return userValue;
        }

        /// <summary>
        /// Posts the pairs as a form body and flattens the JSON reply into strings. A seconds field
        /// is turned into an absolute expiry time. An empty or '!'-prefixed reply becomes an
        /// aeCore.g[392] entry, while exceptions are swallowed, leaving whatever had been added so
        /// far.
        /// </summary>
        internal static async Task<Dictionary<string, string>> PostFormAsync(string url, Dictionary<string, string> form, CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(); // returns either returned data or an error message

            if (cts.IsCancellationRequested) return result;

            try
            {
                StringBuilder body = new StringBuilder();
                foreach (string key in form.Keys)
                {
                    // The pairs are joined with '&' in dictionary order, and neither keys nor
                    // values are encoded here.
                    if (body.Length > 0) body.Append('&');
                    body.Append(key + "=" + form[key]);
                }

                string reply = await aeCore.AeQk2x3g("POST", url, null, null, "application/x-www-form-urlencoded", body.ToString(), false, 100, cts).ConfigureAwait(false);

                // Cancellation after the request returns an empty dictionary with no error entry,
                // so callers see neither a token nor an error.
                if (cts.IsCancellationRequested) return result;

                if (string.IsNullOrEmpty(reply)) // no data
                {
                    result.Add(aeCore.g[392], aeCore.g[404]);
                }
                else if (reply.StartsWith('!')) // error occurred
                {
                    result.Add(aeCore.g[392], reply);
                }
                else
                {
                    Dictionary<string, object> response = aeCore.Ae3qqvb(reply);
                    foreach (string key in response.Keys)
                    {
                        if (key == aeCore.g[405])
                        {
                            int seconds = 0;
                            bool ok = int.TryParse(response[key].ToString(), out seconds);
                            if (ok)
                            {
                                // Example: 3599 seconds gives an expiry 3299 seconds from now. A
                                // lifetime of 300 or less is kept whole, and a non-numeric value
                                // drops the field.
                                if (seconds > 300) seconds -= 300; // 5 minutes grace time before expired
                                DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                // Local time is formatted with the aeCore.g[81] pattern, so the
                                // check in Connector.Ae9bXX has to read that same pattern.
                                string expiry = expiresAt.ToString(aeCore.g[81]);
                                result.Add(aeCore.g[378], expiry);
                            }
                        }
                        else result.Add(key, response[key].ToString());
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Performs a GET with the given token and turns each top-level JSON value into a string. A
        /// failed request, a '!'-prefixed reply, cancellation or an exception all give an empty
        /// dictionary with no error entry.
        /// </summary>
        internal static async Task<Dictionary<string, string>> GetJsonAsync(string url, string token, CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                string json = await aeCore.AeQk2x3g("GET", url, token, null, null, null, false, 100, cts).ConfigureAwait(false);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(json) && !json.StartsWith('!'))
                    {
                        Dictionary<string, object> response = aeCore.Ae3qqvb(json);
                        foreach (string key in response.Keys)
                        {
                            result.Add(key, response[key].ToString());
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Builds the code-exchange form by hand. The code and verifier are appended unencoded, and
        /// only extraValues and the redirect go through aeCore.UrlEncode with encodeMode. The reply
        /// is handled as in PostFormAsync, but every failure, including cancellation and
        /// exceptions, is recorded under aeCore.g[392].
        /// </summary>
        internal static async Task<Dictionary<string, string>> ExchangeCodeAsync(string code, string redirectUri, string codeVerifier, string tokenUrl, Dictionary<string, string> extraValues, bool encodeMode, CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(); // returns either returned data or an error message
            string err = null;
            try
            {
                StringBuilder body = new StringBuilder();
                body.Append(aeCore.g[406]).Append(code);
                body.Append(aeCore.g[407]);
                foreach (string key in extraValues.Keys)
                {
                    body.Append('&');
                    body.Append(key).Append('=');
                    body.Append(aeCore.UrlEncode(extraValues[key], encodeMode));
                }
                // The redirect is sent only when present. CompleteAuthorizationAsync passes the
                // same redirect that BuildAuthorizationRequest put into the URL.
                if (!string.IsNullOrEmpty(redirectUri))
                {
                    body.Append(aeCore.g[386]).Append(aeCore.UrlEncode(redirectUri, encodeMode));
                }
                if (!string.IsNullOrEmpty(codeVerifier))
                {
                    body.Append(aeCore.g[408]).Append(codeVerifier);
                }

                string reply = await aeCore.AeQk2x3g("POST", tokenUrl, null, null, "application/x-www-form-urlencoded", body.ToString(), false, 100, cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested) err = aeCore.g[0];
                else
                {
                    if (string.IsNullOrEmpty(reply)) // no data
                    {
                        err = aeCore.g[409];
                    }
                    else if (reply.StartsWith('!')) // error occurred
                    {
                        err = reply;
                    }
                    else
                    {
                        Dictionary<string, object> response = aeCore.Ae3qqvb(reply);
                        foreach (string key in response.Keys)
                        {
                            if (key == aeCore.g[405])
                            {
                                int seconds = 0;
                                bool ok = int.TryParse(response[key].ToString(), out seconds);
                                if (ok)
                                {
                                    // This is the same five-minute reduction as in PostFormAsync,
                                    // so expiry entries from sign-in and from refresh are derived
                                    // in the same way.
                                    if (seconds > 300) seconds -= 300; // 5 minutes grace time before expired
                                    DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                    string expiry = expiresAt.ToString(aeCore.g[81]);
                                    result.Add(aeCore.g[378], expiry);
                                }
                            }
                            else result.Add(key, response[key].ToString());
                        }
                    }
                }

                // The error entry is added only once, so an existing aeCore.g[392] entry taken
                // from the reply is not overwritten.
                if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.g[392])) result.Add(aeCore.g[392], err);
            }
            catch (Exception e)
            {
                result.Add(aeCore.g[392], aeCore.g[397] + e?.Message);
            }

            return result;
        }

        /// <summary>
        /// Both flags are read only by BuildAuthorizationRequest and decide whether the state and
        /// the challenge are sent. CompleteAuthorizationAsync checks the state and sends the
        /// verifier only when those values are in the request dictionary.
        /// </summary>
        private static bool UseState = true;
        private static bool UsePkce = true;
        /// <summary>
        /// The same flag reaches both the authorization URL and the code exchange, so the redirect
        /// is encoded the same way in both requests.
        /// </summary>
        internal static bool UrlEncodeMode = false;

    }
}
