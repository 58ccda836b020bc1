namespace PririTia
{
    /// <summary>
    /// The scope a handler opens on a cancellation source: its own source is cancelled when the
    /// given one is; disposing the scope releases its own source and never the given one.
    /// </summary>
    public class CancellationScope : IDisposable
    {
        public CancellationTokenSource Ae5j2z8g8j { get; }

        public CancellationScope(CancellationTokenSource cts)
        {
            Ae5j2z8g8j = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
            aeCore.KeepPage();
        }

        public void Dispose()
        {
            Ae5j2z8g8j.Dispose();
        }
    }
}
