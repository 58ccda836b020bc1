using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.JSInterop;

namespace PririTia
{
    /// <summary>
    /// The program's shared state: the hidden strings, the popup registry, the values the About
    /// page shows, and the helpers every page and the engine call.
    /// </summary>
    public static partial class aeCore
    {
        /// <summary>
        /// The hidden strings. Their data is not in this repository: entry N is the placeholder
        /// character U+E000 + N, made from the index alone.
        /// </summary>
        public static readonly string[] g = Enumerable.Range(0, 1204).Select(Hidden).ToArray();
        public static string[] Strings => g;

        private static string Hidden(int index)
        {
            return ((char)(0xE000 + index)).ToString();
        }

        // Named hidden strings, placeholders above the table.
        public static string AeqbVb = Hidden(1204);
        public static string AeqWQZ = Hidden(1205);
        public static string AeqX3b6y = Hidden(1206);
        public static string AeqB4bJ = Hidden(1207);
        public static string AeJvX = Hidden(1208);
        public static string Ae5bgx = Hidden(1209);

        private static readonly Assembly program = typeof(aeCore).Assembly;

        /// <summary>The program's title.</summary>
        public static string ProgramTitle = program.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? program.GetName().Name;
        /// <summary>The program's version.</summary>
        public static string ProgramVersion = program.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? program.GetName().Version.ToString();
        /// <summary>The program's file name, as its downloads are named.</summary>
        public static string ProgramFileName = program.GetName().Name;
        /// <summary>The data folder (setting "DataFolder").</summary>
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), program.GetName().Name);
        /// <summary>The default output folder (setting "OutputFolder").</summary>
        public static string OutputFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), program.GetName().Name);

        /// <summary>Debug mode, set from the About page.</summary>
        public static bool DebugMode = false;

        /// <summary>The open popups by route.</summary>
        public static Dictionary<string, PopupWindow> OpenPopups = new Dictionary<string, PopupWindow>();

        /// <summary>Lines about this installation that the About page lists.</summary>
        public static IEnumerable<string> Aez()
        {
            yield return "Program folder: " + AppContext.BaseDirectory;
            yield return "Machine: " + Environment.MachineName;
            yield return "User: " + Environment.UserName;
            yield return "Process: " + Environment.ProcessId;
        }

        // The page whose handler is running in this flow, and the browser window it is shown in.
        private static readonly AsyncLocal<SynchronizationContext> page = new AsyncLocal<SynchronizationContext>();
        internal static readonly AsyncLocal<IJSRuntime> pageWindow = new AsyncLocal<IJSRuntime>();

        /// <summary>
        /// Remembers the page dispatcher this flow runs on, so that UiContext can bring the flow back
        /// to it later. A cancellation scope calls it when a handler opens one.
        /// </summary>
        internal static void KeepPage()
        {
            if (SynchronizationContext.Current != null) page.Value = SynchronizationContext.Current;
        }

        /// <summary>True when this flow is on its page's dispatcher, or has no page.</summary>
        public static bool IsOnUiContext => page.Value == null || SynchronizationContext.Current == page.Value;

        /// <summary>Awaited, brings this flow back onto its page's dispatcher.</summary>
        public static PageAwaitable UiContext => new PageAwaitable(page.Value);

        public readonly struct PageAwaitable : INotifyCompletion
        {
            private readonly SynchronizationContext context;
            public PageAwaitable(SynchronizationContext context) { this.context = context; }
            public PageAwaitable GetAwaiter() => this;
            public bool IsCompleted => context == null || SynchronizationContext.Current == context;
            public void OnCompleted(Action continuation) => context.Post(_ => continuation(), null);
            public void GetResult() { }
        }

        /// <summary>Starts a browser at the address; replaced by the tests.</summary>
        public static Action<string> OpenInBrowser = url => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();

        /// <summary>Opens the address in the machine's default browser; does nothing where none starts.</summary>
        public static void OpenUrl(string url)
        {
            try
            {
                OpenInBrowser(url);
            }
            catch { }
        }

        private static IDataProtector protector;
        private static IDataProtector Protector => protector ??= DataProtectionProvider.Create(new DirectoryInfo(Path.Combine(DataFolder, "keys"))).CreateProtector(ProgramTitle);

        /// <summary>Protects a value for storage; Aeq1z7ky gives it back.</summary>
        public static string AeqZ3kw(string value)
        {
            if (value == null) return null;
            return Protector.Protect(value);
        }

        /// <summary>The value that AeqZ3kw protected; null for null or for text it did not make.</summary>
        public static string Aeq1z7ky(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            try
            {
                return Protector.Unprotect(value);
            }
            catch
            {
                return null;
            }
        }

        private static readonly HttpClient http = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        public static Task<string> AeQk2x3g(string method, string url, string token, NameValueCollection headers, string contentType, string body, bool option, int timeoutSeconds, CancellationTokenSource cts)
        {
            return AeQk2x3g(method, url, token, headers, contentType, body, option, timeoutSeconds, null, cts);
        }

        /// <summary>
        /// Sends one request and returns the reply's body, or on failure a text starting with '!':
        /// "!" + status code + " " + body, or "!Exception " + message. The token is the protected
        /// one that the account store keeps. Every caller passes false as option; label names the
        /// request for the caller's own records.
        /// </summary>
        public static async Task<string> AeQk2x3g(string method, string url, string token, NameValueCollection headers, string contentType, string body, bool option, int timeoutSeconds, string label, CancellationTokenSource cts)
        {
            try
            {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cts.Token))
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    if (!string.IsNullOrEmpty(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Aeq1z7ky(token) ?? token);
                    if (headers != null)
                    {
                        foreach (string key in headers) request.Headers.TryAddWithoutValidation(key, headers[key]);
                    }
                    if (body != null) request.Content = new StringContent(body, Encoding.UTF8, contentType ?? "text/plain");
                    using (var response = await http.SendAsync(request, timeout.Token).ConfigureAwait(false))
                    {
                        string text = await response.Content.ReadAsStringAsync(timeout.Token).ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode) return "!" + (int)response.StatusCode + " " + text;
                        return text;
                    }
                }
            }
            catch (Exception ex)
            {
                return "!Exception " + ex.Message;
            }
        }

        private static HttpListener listener;
        private static string listenerAddress;

        /// <summary>Starts the loopback listener if needed and returns its address; null when it can't start.</summary>
        public static string AeVb0w()
        {
            try
            {
                if (listener == null)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    listenerAddress = "http://" + IPAddress.Loopback + ":" + port + "/";
                    listener = new HttpListener();
                    listener.Prefixes.Add(listenerAddress);
                    listener.Start();
                }
                return listenerAddress;
            }
            catch
            {
                listener = null;
                return null;
            }
        }

        /// <summary>Waits for one request on the loopback listener and returns its query; null on failure or cancellation.</summary>
        public static async Task<NameValueCollection> AeQ2x0g(CancellationTokenSource cts)
        {
            try
            {
                var context = await listener.GetContextAsync().WaitAsync(cts.Token).ConfigureAwait(false);
                var query = context.Request.QueryString;
                byte[] reply = Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(ProgramTitle) + ": received. This window can be closed.</body></html>");
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(reply, cts.Token).ConfigureAwait(false);
                context.Response.Close();
                return query;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Stops the loopback listener.</summary>
        public static void Ae9vbY()
        {
            try
            {
                listener?.Close();
            }
            catch { }
            listener = null;
        }
    }
}
