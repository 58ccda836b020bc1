namespace PririTia
{
    /// <summary>The name the GA4 report wizard gives to the popup's cancellation source.</summary>
    public partial class PopupWindow
    {
        public CancellationTokenSource aeTS => Ae5j2z8g8j;
    }
}
