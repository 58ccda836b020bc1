/*
 * Sets up and runs the host. It registers the Razor components in interactive server mode,
 * PageCircuit as a circuit handler, and Syncfusion. It reads the folder and API settings from
 * configuration, keeping each current value when its key is absent. It makes the host object with
 * its database service before the app is built.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using PririTia.belveVia;
using Syncfusion.Blazor;

namespace PririTia
{
    /// <summary>
    /// The start: a Blazor server host whose pages open in the browser. Started with
    /// --urls http://127.0.0.1:5000 it serves the routable components of this assembly.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseStaticWebAssets();
            builder.Services.AddRazorComponents().AddInteractiveServerComponents();
            // Scoped, so each circuit gets its own handler holding that circuit's IJSRuntime,
            // which it stores as the current page window on each inbound activity.
            builder.Services.AddScoped<CircuitHandler, PageCircuit>();
            builder.Services.AddSyncfusionBlazor();
            // Must run before the host object is made, because its database service takes the data
            // folder.
            aeCore.DataFolder = builder.Configuration["DataFolder"] ?? aeCore.DataFolder;
            aeCore.OutputFolder = builder.Configuration["OutputFolder"] ?? aeCore.OutputFolder;
            Connector.AdminApiAlpha = builder.Configuration["AdminApiAlpha"] ?? Connector.AdminApiAlpha;
            Connector.AdminApiBeta = builder.Configuration["AdminApiBeta"] ?? Connector.AdminApiBeta;
            Connector.DataApi = builder.Configuration["DataApi"] ?? Connector.DataApi;
            aeCore.Ae0q6bv5g = new aeHost() { DatabaseService = new aeDatabaseService(aeCore.DataFolder) };
            // The same instance that aeCore holds is what injected pages receive.
            builder.Services.AddSingleton(aeCore.Ae0q6bv5g.DatabaseService);
            aeCore.AeQxBQ["/query"] = new PopupWindow();

            var app = builder.Build();
            app.UseAntiforgery();
            app.MapStaticAssets();
            // The bare address opens the query page.
            app.MapGet("/", () => Results.Redirect("/query"));
            app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
            app.Run();
        }
    }
}
