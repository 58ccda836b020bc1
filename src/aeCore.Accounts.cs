using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.JSInterop;
using PririTia.belveVia;

namespace PririTia
{
    /// <summary>
    /// The parts of the core that the account store and the Accounts and Login pages use: the
    /// host object, the sign-in helpers, URL encoding and the clipboard.
    /// </summary>
    public static partial class aeCore
    {
        /// <summary>The host object, made by the start.</summary>
        public static aeHost Ae0q6bv5g;

        // Named hidden strings, placeholders above the table.
        public static string AeQ6kyj = Hidden(1210);
        public static string AeVGk = Hidden(1211);

        /// <summary>The value escaped for an address; spaceAsPlus writes spaces as in a form.</summary>
        public static string UrlEncode(string value, bool spaceAsPlus)
        {
            return Connector.UrlEncode(value, spaceAsPlus);
        }

        /// <summary>Puts the text on the clipboard of the browser window whose handler is running; does nothing without one.</summary>
        public static async Task Ae3xkZ(string text, CancellationTokenSource cts)
        {
            IJSRuntime window = pageWindow.Value;
            if (window == null || cts.IsCancellationRequested) return;
            try
            {
                await window.InvokeVoidAsync("navigator.clipboard.writeText", cts.Token, text);
            }
            catch { }
        }

        /// <summary>A random text of URL-safe characters made from length random bytes (43 characters for 32).</summary>
        public static string Ae5vQV(int length)
        {
            return AeJk0j(RandomNumberGenerator.GetBytes(length));
        }

        /// <summary>The SHA-256 digest of the text's ASCII bytes.</summary>
        public static byte[] Aeq2gXJ(string text)
        {
            return SHA256.HashData(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>The bytes in base64url without padding.</summary>
        public static string AeJk0j(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        /// <summary>
        /// The top-level fields of a JSON object: a text as it is, null as null, anything else
        /// (numbers, true/false, objects, arrays) as its JSON text.
        /// </summary>
        public static Dictionary<string, object> Ae3qqvb(string json)
        {
            var fields = new Dictionary<string, object>();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (JsonProperty field in document.RootElement.EnumerateObject())
                {
                    fields[field.Name] = field.Value.ValueKind switch
                    {
                        JsonValueKind.String => field.Value.GetString(),
                        JsonValueKind.Null => null,
                        _ => field.Value.GetRawText(),
                    };
                }
            }
            return fields;
        }
    }
}
