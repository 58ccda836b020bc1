// Stand-in for Syncfusion Blazor (not available here): SfAccordion and SfTab with their item
// components from Syncfusion.Blazor.Navigations, rendered as plain HTML. Collapsed panes and
// unselected tabs stay rendered with the "hidden" attribute, so the controls inside them keep
// their state and references.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations
{
    public enum ExpandMode
    {
        Multiple,
        Single,
    }

    /// <summary>
    /// Renders &lt;div class="e-accordion"&gt; holding its AccordionItems. ExpandMode.Single keeps at most
    /// one pane open (Multiple is the default). ExpandedIndices, when given, says which panes are
    /// open (a new array from the parent is applied); otherwise the items' Expanded flags do.
    /// Opening or closing a pane raises ExpandedIndicesChanged.
    /// </summary>
    public class SfAccordion : ComponentBase
    {
        [Parameter] public ExpandMode ExpandMode { get; set; } = ExpandMode.Multiple;
        [Parameter] public int[] ExpandedIndices { get; set; }
        [Parameter] public EventCallback<int[]> ExpandedIndicesChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private readonly List<AccordionItem> items = new();
        private readonly SortedSet<int> expanded = new();
        private int[] lastExpandedIndices;

        protected override void OnParametersSet()
        {
            if (ExpandedIndices != null && (lastExpandedIndices == null || !ExpandedIndices.SequenceEqual(lastExpandedIndices)))
            {
                expanded.Clear();
                foreach (int index in ExpandedIndices)
                {
                    if (ExpandMode == ExpandMode.Single) expanded.Clear();
                    expanded.Add(index);
                }
            }
            lastExpandedIndices = ExpandedIndices?.ToArray();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-accordion");
            builder.OpenComponent<CascadingValue<SfAccordion>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

        internal int Register(AccordionItem item)
        {
            items.Add(item);
            return items.Count - 1;
        }

        internal void Unregister(AccordionItem item) => items.Remove(item);

        internal int IndexOf(AccordionItem item) => items.IndexOf(item);

        internal bool IsExpanded(AccordionItem item) => expanded.Contains(IndexOf(item));

        /// <summary>An item's Expanded flag counts only while the parent does not give ExpandedIndices.</summary>
        internal void ApplyItemFlag(AccordionItem item, bool isExpanded)
        {
            if (ExpandedIndices != null) return;
            SetExpanded(IndexOf(item), isExpanded);
            RefreshItems(item);
        }

        internal async Task ToggleAsync(AccordionItem item)
        {
            int index = IndexOf(item);
            SetExpanded(index, !expanded.Contains(index));
            RefreshItems(item);
            lastExpandedIndices = expanded.ToArray();
            await ExpandedIndicesChanged.InvokeAsync(expanded.ToArray());
        }

        private void SetExpanded(int index, bool isExpanded)
        {
            if (index < 0) return;
            if (!isExpanded)
            {
                expanded.Remove(index);
                return;
            }
            if (ExpandMode == ExpandMode.Single) expanded.Clear();
            expanded.Add(index);
        }

        private void RefreshItems(AccordionItem except)
        {
            foreach (AccordionItem item in items)
            {
                if (item != except) item.Refresh();
            }
        }
    }

    /// <summary>Holds the AccordionItem components; renders its ChildContent.</summary>
    public class AccordionItems : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>
    /// Renders &lt;div class="e-acrdn-item [e-expanded]"&gt;&lt;div class="e-acrdn-header" role="button"
    /// aria-expanded&gt;HeaderTemplate&lt;/div&gt;&lt;div class="e-acrdn-content" [hidden]&gt;ContentTemplate&lt;/div&gt;&lt;/div&gt;.
    /// Clicking the header opens or closes the pane.
    /// </summary>
    public class AccordionItem : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfAccordion Accordion { get; set; }
        [Parameter] public bool Expanded { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment ContentTemplate { get; set; }

        private bool? lastExpanded;

        protected override void OnInitialized() => Accordion?.Register(this);

        protected override void OnParametersSet()
        {
            if (lastExpanded != Expanded && (lastExpanded != null || Expanded))
            {
                Accordion?.ApplyItemFlag(this, Expanded);
            }
            lastExpanded = Expanded;
        }

        internal void Refresh() => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool isExpanded = Accordion != null && Accordion.IsExpanded(this);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", isExpanded ? "e-acrdn-item e-expanded" : "e-acrdn-item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "e-acrdn-header");
            builder.AddAttribute(4, "role", "button");
            builder.AddAttribute(5, "aria-expanded", isExpanded ? "true" : "false");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Accordion?.ToggleAsync(this) ?? Task.CompletedTask));
            builder.AddContent(7, HeaderTemplate);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "e-acrdn-content");
            // The pane opens and closes at once through the hidden attribute, with no animation in
            // this stub, unlike Syncfusion's accordion, which animates expanding and collapsing by
            // default.
            builder.AddAttribute(10, "hidden", !isExpanded);
            builder.AddContent(11, ContentTemplate);
            builder.CloseElement();
            builder.CloseElement();
        }

        public void Dispose() => Accordion?.Unregister(this);
    }

    /// <summary>
    /// Renders &lt;div class="e-tab"&gt;&lt;div class="e-tab-header" role="tablist"&gt;&lt;button type="button"
    /// class="e-toolbar-item [e-active]" role="tab" aria-selected&gt;HeaderTemplate&lt;/button&gt;...&lt;/div&gt;
    /// &lt;div class="e-content"&gt;the TabItems' panels&lt;/div&gt;&lt;/div&gt;. Clicking a header selects that tab
    /// and raises SelectedItemChanged with its index.
    /// </summary>
    public class SfTab : ComponentBase
    {
        [Parameter] public int SelectedItem { get; set; }
        [Parameter] public EventCallback<int> SelectedItemChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private readonly List<TabItem> items = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-tab");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "e-tab-header");
            builder.AddAttribute(4, "role", "tablist");
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                builder.OpenElement(5, "button");
                builder.SetKey(items[i]);
                builder.AddAttribute(6, "type", "button");
                builder.AddAttribute(7, "class", index == SelectedItem ? "e-toolbar-item e-active" : "e-toolbar-item");
                builder.AddAttribute(8, "role", "tab");
                builder.AddAttribute(9, "aria-selected", index == SelectedItem ? "true" : "false");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => SelectAsync(index)));
                builder.AddContent(11, items[i].HeaderTemplate);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-content");
            builder.OpenComponent<CascadingValue<SfTab>>(14);
            builder.AddComponentParameter(15, "Value", this);
            builder.AddComponentParameter(16, "IsFixed", true);
            builder.AddComponentParameter(17, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        internal void Register(TabItem item)
        {
            items.Add(item);
            StateHasChanged();
        }

        internal void Unregister(TabItem item) => items.Remove(item);

        internal bool IsSelected(TabItem item) => items.IndexOf(item) == SelectedItem;

        private async Task SelectAsync(int index)
        {
            if (index == SelectedItem) return;
            SelectedItem = index;
            foreach (TabItem item in items) item.Refresh();
            await SelectedItemChanged.InvokeAsync(index);
        }
    }

    /// <summary>Holds the TabItem components; renders its ChildContent.</summary>
    public class TabItems : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>
    /// One tab: its HeaderTemplate is shown in the SfTab's header row, and its ContentTemplate in
    /// &lt;div class="e-item [e-active]" role="tabpanel" [hidden]&gt;.
    /// </summary>
    public class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfTab Tab { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment ContentTemplate { get; set; }

        protected override void OnInitialized() => Tab?.Register(this);

        internal void Refresh() => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool selected = Tab == null || Tab.IsSelected(this);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", selected ? "e-item e-active" : "e-item");
            builder.AddAttribute(2, "role", "tabpanel");
            builder.AddAttribute(3, "hidden", !selected);
            builder.AddContent(4, ContentTemplate);
            builder.CloseElement();
        }

        public void Dispose() => Tab?.Unregister(this);
    }
}
