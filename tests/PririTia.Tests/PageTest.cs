using PririTia.belveVia;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PririTia.Tests
{
    /// <summary>
    /// Renders the program's pages with the stand-in controls, in folders of the test's own, with
    /// the addresses the pages open recorded instead of started.
    /// </summary>
    public abstract class PageTest : BunitContext
    {
        protected readonly List<string> Opened = new List<string>();
        protected readonly string Folder = Directory.CreateTempSubdirectory("pririTia").FullName;

        protected PageTest()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddSyncfusionBlazor();
            aeCore.DataFolder = Path.Combine(Folder, "data");
            aeCore.OutputFolder = Path.Combine(Folder, "output");
            aeCore.OpenInBrowser = url => Opened.Add(url);
            Connector.AdminApiAlpha = Connector.AdminApiBeta = Connector.DataApi = "http://127.0.0.1:9/";
            aeCore.OpenPopups.Clear();
            aeCore.Ae0q6bv5g = new aeHost() { DatabaseService = new aeDatabaseService(aeCore.DataFolder) };
            Services.AddSingleton(aeCore.Ae0q6bv5g.DatabaseService);
            belveVia.GoogleAccountStore.StoredValues.Clear();
            aeCore.AeQxBQ["/query"] = new PopupWindow();
        }

        /// <summary>Stops the work a test's page left running, so that none of it outlives the test.</summary>
        protected override void Dispose(bool disposing)
        {
            aeCore.Ae0q6bv5g.Ae4yBw();
            base.Dispose(disposing);
        }

        /// <summary>The popup the engine opened at route, once it is open.</summary>
        protected static PopupWindow Popup(string route)
        {
            Assert.True(SpinWait.SpinUntil(() => aeCore.OpenPopups.ContainsKey(route), 5000), "no popup at " + route);
            return aeCore.OpenPopups[route];
        }

        /// <summary>Renders the page as the browser shows it at route.</summary>
        protected IRenderedComponent<T> RenderAt<T>(string route) where T : IComponent
        {
            Services.GetRequiredService<NavigationManager>().NavigateTo(route);
            return Render<T>();
        }

        protected static void Click<T>(IRenderedComponent<T> page, string text) where T : IComponent
        {
            page.FindAll("button").First(button => button.TextContent.Trim() == text).Click();
        }
    }
}
