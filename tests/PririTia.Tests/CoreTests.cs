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
            var scope = new AeQxB8w(source);
            source.Cancel();
            Assert.True(scope.Ae5j2z8g8j.IsCancellationRequested);
            scope.Dispose();
            Assert.Throws<ObjectDisposedException>(() => scope.Ae5j2z8g8j.Token);
            Assert.True(source.Token.IsCancellationRequested);
        }

        [Fact]
        public async Task WaitBringsTheHandlerBackOntoItsPage()
        {
            bool offPage = false, backOnPage = false;
            await Renderer.Dispatcher.InvokeAsync(async () =>
            {
                using (new AeQxB8w(new CancellationTokenSource()))
                {
                    await Task.Delay(10).ConfigureAwait(false);
                    offPage = !aeCore.AeQZ6bK;
                    if (!aeCore.AeQZ6bK) await aeCore.AeqjXX;
                    backOnPage = Renderer.Dispatcher.CheckAccess() && aeCore.AeQZ6bK;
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
            Assert.Null(aeCore.Aeq1z7ky("not protected"));
        }
    }
}
