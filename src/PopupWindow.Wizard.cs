namespace PririTia
{
    /// <summary>The names the GA4 report wizard gives to the popup's members.</summary>
    public partial class PopupWindow
    {
        public CancellationTokenSource aeTS => Ae5j2z8g8j;
        public List<string> aevHolder { get => AevGw; set => AevGw = value; }

        public Task CloseDialogAsync() => Ae0vWJ();
    }
}
