// Stand-in for Syncfusion Blazor (not available here): the service registration the host calls.
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorServiceCollectionExtensions
    {
        /// <summary>Registers the services of the stand-in controls: the dialog service, one per circuit.</summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
        {
            services.AddScoped<SfDialogService>();
            return services;
        }
    }
}
