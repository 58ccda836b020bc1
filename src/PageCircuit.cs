using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.JSInterop;

namespace PririTia
{
    /// <summary>
    /// Tells the core which browser window the handler that is running belongs to, so that a
    /// popup opens from that window.
    /// </summary>
    public class PageCircuit : CircuitHandler
    {
        private readonly IJSRuntime window;

        public PageCircuit(IJSRuntime window)
        {
            this.window = window;
        }

        public override Func<CircuitInboundActivityContext, Task> CreateInboundActivityHandler(Func<CircuitInboundActivityContext, Task> next)
        {
            return context =>
            {
                aeCore.pageWindow.Value = window;
                return next(context);
            };
        }
    }
}
