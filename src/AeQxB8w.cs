namespace PririTia
{
    /// <summary>
    /// The scope a handler opens on a cancellation source: its own source is cancelled when the
    /// given one is; disposing the scope releases its own source and never the given one.
    /// </summary>
    public class AeQxB8w : IDisposable
    {
        public CancellationTokenSource Ae5j2z8g8j { get; }

        public AeQxB8w(CancellationTokenSource cts)
        {
            Ae5j2z8g8j = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
            aeCore.AeKeepPage();
        }

        public void Dispose()
        {
            Ae5j2z8g8j.Dispose();
        }
    }
}
