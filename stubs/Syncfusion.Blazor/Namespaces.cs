// Stand-in for Syncfusion Blazor (not available here): namespaces the project imports but takes
// nothing from. A namespace exists only with a type in it, so each holds one internal marker.

namespace Syncfusion.Blazor.Data
{
    internal static class DataNamespaceMarker { }
}

namespace Syncfusion.Blazor.Kanban
{
    internal static class KanbanNamespaceMarker { }
}
