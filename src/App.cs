/*
 * Builds the host page in code. App writes the HTML document, whose head outlet and router are
 * both rendered interactively on the server. Routes maps each route of the program's assembly to
 * its component and shows it inside MainLayout. MainLayout renders the page body followed by a
 * Syncfusion dialog provider. The inline script defines aeCloseWindow, which Engine.AeKjy calls
 * through JS interop to close a popup window it opened.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;

namespace PririTia
{
    /// <summary>
    /// The document: head with the stylesheet, the router and the Blazor script, both
    /// interactive on the server.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>");
            builder.OpenElement(1, "html");
            builder.AddAttribute(2, "lang", "en");
            builder.OpenElement(3, "head");
            // Defined on every page so that whichever window opened a popup can close it by
            // passing back the window reference that window.open returned.
            builder.AddMarkupContent(4, "<meta charset=\"utf-8\" /><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" /><base href=\"/\" /><link rel=\"stylesheet\" href=\"app.css\" /><script>function aeCloseWindow(w) { w.close(); }</script>");
            builder.OpenComponent<HeadOutlet>(5);
            builder.AddComponentRenderMode(RenderMode.InteractiveServer);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(6, "body");
            builder.OpenComponent<Routes>(7);
            // Without the interactive mode here, pages would render once as static HTML and their
            // click and change handlers would not run.
            builder.AddComponentRenderMode(RenderMode.InteractiveServer);
            builder.CloseComponent();
            // Loaded last in the body; it starts the connection that the interactive components
            // run over.
            builder.AddMarkupContent(8, "<script src=\"_framework/blazor.web.js\"></script>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The router: every routable component of this assembly, inside the main layout.
    /// </summary>
    public class Routes : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            // Routes come from the route attributes in this assembly, for example ChoosePath at
            // "/choosepath".
            builder.AddComponentParameter(1, "AppAssembly", typeof(Program).Assembly);
            builder.AddComponentParameter(2, "Found", (RenderFragment<Microsoft.AspNetCore.Components.RouteData>)(routeData => inner =>
            {
                // The inner builder has its own sequence numbers, so they start again at 0.
                inner.OpenComponent<RouteView>(0);
                inner.AddComponentParameter(1, "RouteData", routeData);
                inner.AddComponentParameter(2, "DefaultLayout", typeof(MainLayout));
                inner.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The layout every page is shown in.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Body);
            // Placed after Body so the dialogs it renders sit on top of the page's content.
            builder.OpenComponent<SfDialogProvider>(1);
            builder.CloseComponent();
        }
    }
}
