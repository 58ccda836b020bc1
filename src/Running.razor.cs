/*
 * Serves the /running route with a fixed "running..." notice in italics, built directly in
 * BuildRenderTree.
 */
using Microsoft.AspNetCore.Components;


namespace PririTia
{

    [Route("/running")]
    public class Running : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"main-container\"><div class=\"main-content\"><i>running...</i></div></div>");
        }
    }
}
