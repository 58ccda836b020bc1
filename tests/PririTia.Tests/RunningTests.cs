/*
 * Renders the Running component alone and checks its italic text reads "running...".
 */
using Bunit;
using Xunit;

namespace PririTia.Tests
{
    public class RunningTests : BunitContext
    {
        [Fact]
        public void ShowsRunningInItalics()
        {
            var page = Render<Running>();
            Assert.Equal("running...", page.Find("i").TextContent);
        }
    }
}
