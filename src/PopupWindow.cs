namespace PririTia
{
    /// <summary>
    /// A page opened as a popup window by Engine.AeKjy: the values handed in, the cancellation
    /// source of its work, the result it hands back, and its closing.
    /// </summary>
    public partial class PopupWindow
    {
        public List<string> Values { get; set; } = new List<string>();
        public CancellationTokenSource Ae5j2z8g8j { get; set; } = new CancellationTokenSource();
        public List<string> Result { get; set; }
        /// <summary>The engine that opened the popup.</summary>
        public Engine Aeq4z1z7b { get; set; }

        /// <summary>Asks for a folder through the program's path popup; null when none is chosen.</summary>
        public async Task<string> ChooseFolder(CancellationTokenSource cts)
        {
            List<string> chosen = await Aeq4z1z7b.AeKjy("/choosepath", new List<string>(), 500, 300, cts);
            return chosen?.FirstOrDefault();
        }

        private readonly TaskCompletionSource closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        internal Task Closed => closed.Task;

        /// <summary>Ends the popup: its opener goes on and its window is closed. A second call does nothing.</summary>
        public Task CloseDialogAsync()
        {
            // Its keys go before the opener is let go on.
            lock (aeCore.OpenPopups)
            {
                foreach (var entry in aeCore.OpenPopups.Where(entry => entry.Value == this).ToList()) aeCore.OpenPopups.Remove(entry.Key);
            }
            closed.TrySetResult();
            return Task.CompletedTask;
        }
    }
}
