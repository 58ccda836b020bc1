/*
 * Covers a CancellationScope that follows the source it wraps, the return to the page's dispatcher
 * through aeCore.UiContext, and the protect and unprotect pair used for stored values.
 */
using Bunit;
using Xunit;

namespace PririTia.Tests
{
    public class CoreTests : PageTest
    {
        [Fact]
        public void ScopeFollowsItsSourceAndNeverDisposesIt()
        {
            var source = new CancellationTokenSource();
            var scope = new CancellationScope(source);
            source.Cancel();
            Assert.True(scope.Ae5j2z8g8j.IsCancellationRequested);
            scope.Dispose();
            // Dispose disposes the scope's own Ae5j2z8g8j, so reading its Token throws, while the
            // wrapped source stays usable and keeps its cancelled state.
            Assert.Throws<ObjectDisposedException>(() => scope.Ae5j2z8g8j.Token);
            Assert.True(source.Token.IsCancellationRequested);
        }

        [Fact]
        public async Task WaitBringsTheHandlerBackOntoItsPage()
        {
            bool offPage = false, backOnPage = false;
            await Renderer.Dispatcher.InvokeAsync(async () =>
            {
                using (new CancellationScope(new CancellationTokenSource()))
                {
                    // ConfigureAwait(false) moves the rest off the renderer's dispatcher, so
                    // awaiting aeCore.UiContext has something to bring back.
                    await Task.Delay(10).ConfigureAwait(false);
                    offPage = !aeCore.IsOnUiContext;
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    backOnPage = Renderer.Dispatcher.CheckAccess() && aeCore.IsOnUiContext;
                }
            });
            Assert.True(offPage);
            Assert.True(backOnPage);
        }

        [Fact]
        public void ProtectedValuesComeBack()
        {
            Assert.Equal("token value", aeCore.Aeq1z7ky(aeCore.AeqZ3kw("token value")));
            Assert.Null(aeCore.Aeq1z7ky(null));
            // Text that was never protected gives null, not an exception.
            Assert.Null(aeCore.Aeq1z7ky("not protected"));
        }
    }
}
