/*
 * Builds the Quick Functions page as a hand-written Blazor render tree. It has a header with a
 * status line and a refresh button, an accordion of six panes, and a footer with Help, OK and
 * Cancel buttons. Small helpers wrap each Syncfusion control or button in its own render region.
 * They bind the control's value through a setter lambda plus an expression, and hook its change or
 * select events to handler delegates. Every button sends its action string to RunActionAsync, so
 * all commands go through that one entry point. The properties at the end map the names the tree
 * uses onto the fields and engine objects that hold the state, and two of them also wrap captured
 * list box references in ListSource objects.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Navigations;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;

namespace PririTia;

[Route("/quickfunctions")]
public partial class QuickFunctions : ComponentBase
{
    /// <summary>
    /// Each Open call must be matched by a Close at the same nesting level. The outer container div
    /// opened at sequence 0 is closed only at the very end, after the header, content and footer.
    /// Sequence numbers are fixed literals so the Blazor diff can match frames between renders. The
    /// conditional spinner keeps its own number 12, so whether it is present does not shift the
    /// accordion's frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "aewiz-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "aewiz-header");
        builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Quick Functions</b></div>");
        builder.OpenElement(5, "div");
        // StatusStyle is appended after the centering rule, so its declarations come later in the
        // same style attribute and win for any property it repeats.
        builder.AddAttribute(6, "style", "align-self:center; " + StatusStyle);
        builder.AddContent(7, StatusText);
        builder.CloseElement();
        // No style and no text are passed, so the button's look comes from its CSS class and the
        // title gives the hover tooltip. A click sends aeCore.g[762] to RunActionAsync.
        AddActionButton(builder, 8, "ae-button-refresh", null, "refresh", aeCore.g[762]);
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "aewiz-content");
        builder.AddAttribute(11, "style", "padding:10px;");
        // The spinner is drawn in addition to the accordion, not instead of it, so the panes stay
        // in the tree while IsBusy is true.
        if (IsBusy)
        {
            builder.AddMarkupContent(12, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
        }
        builder.OpenComponent<SfAccordion>(13);
        // Single mode lets only one pane be open at a time, so expanding one pane collapses the
        // one that was open.
        builder.AddComponentParameter(14, "ExpandMode", ExpandMode.Single);
        // The nested fragments restart their sequence numbers at 0. Each RenderFragment lambda has
        // its own frame scope, so these numbers do not collide with the outer 13 to 15.
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<AccordionItems>(0);
            items.AddComponentParameter(1, "ChildContent", (RenderFragment)(item =>
            {
                // Each item gets its own sequence and is wrapped in a region by AddAccordionItem.
                // The pane methods are passed as RenderFragment delegates and are invoked when the
                // accordion renders that item's content template.
                AddAccordionItem(item, 0, "Overview", RenderOverview);
                AddAccordionItem(item, 1, "Pivot", RenderPivot);
                AddAccordionItem(item, 2, "Arrange", RenderArrange);
                AddAccordionItem(item, 3, "Filter", RenderFilter);
                AddAccordionItem(item, 4, "Sort / Count", RenderSortCount);
                // Only this last pane is passed expanded = true, so with Single mode it is the one
                // pane open when the page first shows.
                AddAccordionItem(item, 5, "Write to Text File", RenderWriteToFile, true);
            }));
            items.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "aewiz-footer");
        // Footer buttons pass a literal action equal to their caption, with no title and no inline
        // style.
        AddActionButton(builder, 18, "btn btn-secondary", null, null, "Help", "Help");
        // These two markup divs carry an empty style attribute and fill the grid cells between
        // Help and OK. The second holds the required-field note.
        builder.AddMarkupContent(19, "<div style></div>");
        builder.AddMarkupContent(20, "<div style>* required</div>");
        AddActionButton(builder, 21, "btn btn-success", null, null, "OK", "OK");
        AddActionButton(builder, 22, "btn btn-secondary", null, null, "Cancel", "Cancel");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// This pane is static help text only: it is one markup string, so there is no state or binding
    /// to update.
    /// </summary>
    private void RenderOverview(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"ae-grid\" style=\"grid-template-rows:auto auto auto 1fr; grid-template-columns:auto 1fr auto;\">"
            + "<div style=\"grid-row:1; grid-column:1; align-self: center;\">Quick Functions</div>"
            + "<div style=\"grid-row:2; grid-column:1; align-self: center;\">Modify your data using these optional functions before exporting into your file. "
            + "The functions are always executed in order (top-down). Preview your changes at any time by clicking the Refresh button (upper right).</div>"
            + "<div style=\"grid-row:3;grid-column:1;align-self:center;background-color:#C0FFC0;\">Interim results are shown in a temporary (green) sheet so you can see the effect of various function options. "
            + "The temporary sheet may contain only a sample of the actual results; your exported file will contain all the data available.</div></div>");
    }

    /// <summary>
    /// The pivot pane always shows the By Name checkbox and the column dropdown. The keep-columns,
    /// cell value and aggregation controls appear only once IsPivotSet is true.
    /// </summary>
    private void RenderPivot(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ae-grid");
        builder.AddAttribute(2, "style", "grid-template-rows:auto auto auto auto auto auto 1fr; grid-template-columns:auto 1fr auto;");
        builder.AddMarkupContent(3, "<div style=\"grid-row:1; align-self: center;\"><b>Pivot to Columns</b></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "grid-row:1;grid-column:2/span 2;");
        // Passing the current value together with a setter and an expression gives two-way
        // binding. PivotByNameChanged is attached as well, on the onchange event.
        AddCheckBox(builder, 6, "By Name", PivotByName, value => PivotByName = value, () => PivotByName, PivotByNameChanged);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "grid-row:2;grid-column:1/span 3;");
        // No setter or expression is passed, so this dropdown is one-way. It shows PivotColumn,
        // which is read-only, and reports a pick only through PivotColumnSelected.
        AddDropDown(builder, 9, PivotColumnList, PivotColumn, null, null, PivotColumnSelected);
        builder.CloseElement();

        // The keep-columns list, the cell value dropdown and the aggregation dropdown exist only
        // while IsPivotSet holds. When it turns false, they are removed from the tree on the next
        // render.
        if (IsPivotSet)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "ae-grid0");
            builder.AddAttribute(12, "style", "grid-row:3;grid-column:1/span 3;grid-template-columns:1fr auto auto;");
            builder.AddMarkupContent(13, "<div style=\"grid-column:1; align-self: center;\"><b>Columns to Keep</b></div>");
            builder.AddMarkupContent(14, "<div style=\"grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            // The delete button sends aeCore.g[763]. The list below exposes its current selection
            // through PivotKeepColumnsSelected.
            AddActionButton(builder, 15, "ae-button-delete", "grid-column:3; align-self: center;", "delete", aeCore.g[763]);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "grid-row:4;grid-column:1/span 3;");
            // Drag and drop is on, and selection is multiple without checkboxes. No change handler
            // is wired. The component instance is captured into ListPivotKeepColumns so other
            // members can reach the live list box.
            AddListBox(builder, 18, PivotKeepColumns, "200px", true, PivotKeepColumnsSelected, value => PivotKeepColumnsSelected = value, () => PivotKeepColumnsSelected, null, false, list => ListPivotKeepColumns = list);
            builder.CloseElement();

            builder.AddMarkupContent(19, "<div style=\"grid-row:5;grid-column:1/span 3; align-self: center;\"><b>Cell Values</b></div>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "grid-row:6;grid-column:1/span 3;");
            // Like the pivot column list, this dropdown and the aggregation one below are one-way.
            // Their values come from read-only properties, and changes arrive only through the
            // select handlers.
            AddDropDown(builder, 22, PivotCellValueColumns, PivotCellValueColumn, null, null, PivotCellValueSelected);
            builder.CloseElement();

            builder.AddMarkupContent(23, "<div style=\"grid-row:7;grid-column:1/span 3; align-self: center;\"><b>Aggregation</b></div>");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "grid-row:8;grid-column:1/span 3;");
            AddDropDown(builder, 26, PivotAggregations, PivotAggregation, null, null, PivotAggregationSelected);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The five radio buttons share the group name rbArrange and the same ArrangeOption value. At
    /// most one shows as checked: the one whose value equals ArrangeOption.
    /// </summary>
    private void RenderArrange(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ae-grid");
        builder.AddAttribute(2, "style", "grid-template-rows:auto auto auto auto auto auto auto auto auto 1fr; grid-template-columns:auto 1fr auto auto;");
        builder.AddMarkupContent(3, "<div style=\"grid-row:1; grid-column:1;\"><b>Arrange Columns</b></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "grid-row:2; grid-column:1;");
        AddRadioButton(builder, 6, aeCore.g[787], "rbArrange", "No Change", ArrangeOption, value => ArrangeOption = value, () => ArrangeOption, ArrangeOptionChanged);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "grid-row:3; grid-column:1;");
        AddRadioButton(builder, 9, aeCore.g[790], "rbArrange", "By Name", ArrangeOption, value => ArrangeOption = value, () => ArrangeOption, ArrangeOptionChanged);
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "grid-row:4; grid-column:1;");
        AddRadioButton(builder, 12, aeCore.g[788], "rbArrange", "By Position", ArrangeOption, value => ArrangeOption = value, () => ArrangeOption, ArrangeOptionChanged);
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "grid-row:5; grid-column:1;");
        AddRadioButton(builder, 15, aeCore.g[793], "rbArrange", "Sort By Column Name", ArrangeOption, value => ArrangeOption = value, () => ArrangeOption, ArrangeOptionChanged);
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "style", "grid-row:6; grid-column:1;");
        AddRadioButton(builder, 18, aeCore.g[803], "rbArrange", "MultiColumn (-1,-2) to MultiRow", ArrangeOption, value => ArrangeOption = value, () => ArrangeOption, ArrangeOptionChanged);
        builder.CloseElement();

        // The draggable list appears only for the values of the By Name and By Position radios.
        // With the No Change or MultiColumn values, neither branch runs and only the radios show.
        if (ArrangeOption == aeCore.g[790] || ArrangeOption == aeCore.g[788])
        {
            builder.AddMarkupContent(19, "<div class=\"ae-text-green\" style=\"grid-row:1; grid-column:2;justify-self:end;\">drag and drop to reorder</div>");
            // These header buttons sit in row 1, columns 3 and 4 of the four-column grid, next to
            // the drag hint in column 2.
            AddActionButton(builder, 20, "ae-button-undo", "grid-row:1; grid-column: 3; align-self: center;", "reset", aeCore.g[764]);
            AddActionButton(builder, 21, "ae-button-delete", "grid-row:1; grid-column: 4; align-self: center;", "delete", aeCore.g[765]);

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "grid-row:2/span 8; grid-column:2/span 3;");
            // The list spans rows 2 to 9 and columns 2 to 4, beside the radio column. Its instance
            // is captured into ListArrangeColumns.
            AddListBox(builder, 24, ArrangeColumns, "300px", true, ArrangeColumnsSelected, value => ArrangeColumnsSelected = value, () => ArrangeColumnsSelected, null, false, list => ListArrangeColumns = list);
            builder.CloseElement();
        }

        // For the Sort By Column Name value, the same ArrangeColumns data is shown instead with
        // checkbox selection and no drag and drop.
        if (ArrangeOption == aeCore.g[793])
        {
            builder.AddMarkupContent(25, "<div class=\"ae-text-green\" style=\"grid-row:1; grid-column:2/span 3;\">Sort from first-selected to last-selected column</div>");
            // This reuses action aeCore.g[764] from the other branch's reset button, but places it
            // in column 4 because this branch has no delete button.
            AddActionButton(builder, 26, "ae-button-undo", "grid-row:1; grid-column: 4; align-self: center;", "reset", aeCore.g[764]);

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "style", "grid-row:7; grid-column:1;");
            // Both sort dropdowns are two-way bound, also call a select handler, and sit in rows 7
            // and 8 under the radios.
            AddDropDown(builder, 29, ArrangeSortByList, ArrangeSortBy, value => ArrangeSortBy = value, () => ArrangeSortBy, ArrangeSortBySelected);
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "style", "grid-row:8; grid-column:1;");
            AddDropDown(builder, 32, ArrangeSortOrderList, ArrangeSortOrder, value => ArrangeSortOrder = value, () => ArrangeSortOrder, ArrangeSortOrderSelected);
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "style", "grid-row:2/span 8; grid-column:2/span 3;");
            // Sequence 35 differs from 24 in the other branch. Switching options therefore makes
            // the diff dispose one list box and create a new one rather than reuse it. This list
            // is not captured, so ListArrangeColumns is set only by the draggable list.
            AddListBox(builder, 35, ArrangeColumns, "300px", false, ArrangeColumnsSelected, value => ArrangeColumnsSelected = value, () => ArrangeColumnsSelected, null, true, null);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The filter pane has an Add Filter fieldset that collects column, criteria and value. Below
    /// it are the rules list, the keep/remove mode radios and a delete button.
    /// </summary>
    private void RenderFilter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ae-grid");
        builder.AddAttribute(2, "style", "grid-template-rows:auto; grid-template-columns:1fr;");

        builder.OpenElement(3, "fieldset");
        builder.AddAttribute(4, "style", "grid-row:1;grid-column:1;background-color:whitesmoke;");
        builder.AddMarkupContent(5, "<legend><b>Add Filter</b></legend>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "ae-grid");
        builder.AddAttribute(8, "style", "grid-template-columns:1fr;");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "ae-grid0");
        builder.AddAttribute(11, "style", "grid-row:1;grid-template-columns:auto auto 1fr;");
        builder.AddMarkupContent(12, "<div style=\"grid-column:1;align-self:center;\">Column</div>");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "grid-column:2;align-self:center;");
        // FilterByNameChanged is attached to the checkbox's change event. FilterColumnSelected
        // runs when a column is picked, while the column value itself is two-way bound.
        AddCheckBox(builder, 15, "By Name", FilterByName, value => FilterByName = value, () => FilterByName, FilterByNameChanged);
        builder.CloseElement();
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "style", "grid-column:3;align-self:center;");
        AddDropDown(builder, 18, FilterColumns, FilterColumn, value => FilterColumn = value, () => FilterColumn, FilterColumnSelected);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "ae-grid0");
        builder.AddAttribute(21, "style", "grid-row:2;grid-template-columns:auto 1fr;");
        builder.AddMarkupContent(22, "<div style=\"grid-column:1;align-self:center;\">Criteria</div>");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "style", "grid-column:2;align-self:center;");
        // The criteria dropdown is bound but passes a null select handler, so AddDropDown adds no
        // DropDownListEvents child for it.
        AddDropDown(builder, 25, FilterCriteriaList, FilterCriteria, value => FilterCriteria = value, () => FilterCriteria, null);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "ae-grid0");
        builder.AddAttribute(28, "style", "grid-row:3;grid-template-columns:auto 1fr auto;");
        builder.AddMarkupContent(29, "<div style=\"grid-column:1;align-self:center;\">Value</div>");
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "style", "grid-column:2;");
        AddTextBox(builder, 32, FilterValue, value => FilterValue = value, () => FilterValue);
        builder.CloseElement();
        // Add sends aeCore.g[766]. The column, criteria and value controls above are bound, so
        // their fields hold what the controls last reported.
        AddActionButton(builder, 33, "btn btn-secondary ae-green", "grid-column:3;", null, aeCore.g[766], "Add");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "ae-grid0");
        builder.AddAttribute(36, "style", "grid-row:3; grid-column:1;grid-template-columns:auto auto 1fr auto auto;");
        builder.AddMarkupContent(37, "<div style=\"grid-column:1; align-self: center;\"><b>Filter Rules</b></div>");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "style", "grid-column:2;");
        // The two radios form the group rbFilter, bound to FilterMode. Both attach
        // FilterModeChanged to their change event.
        AddRadioButton(builder, 40, aeCore.g[811], "rbFilter", "Keep matches", FilterMode, value => FilterMode = value, () => FilterMode, FilterModeChanged);
        builder.CloseElement();
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "style", "grid-column:3;");
        AddRadioButton(builder, 43, aeCore.g[812], "rbFilter", "Remove matches", FilterMode, value => FilterMode = value, () => FilterMode, FilterModeChanged);
        builder.CloseElement();
        builder.AddMarkupContent(44, "<div style=\"grid-column:4;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
        AddActionButton(builder, 45, "ae-button-delete", "grid-column:5; justify-self:end; align-self: center;", "delete", aeCore.g[767]);
        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "style", "grid-row:4;");
        // The rules list is draggable with multiple selection. FilterRulesChanged is null, so no
        // ListBoxEvents child is added. Capturing the instance into ListFilterRules also replaces
        // the engine's ListSource through that property's setter.
        AddListBox(builder, 48, FilterRules, "150px", true, FilterRulesSelected, value => FilterRulesSelected = value, () => FilterRulesSelected, FilterRulesChanged, false, list => ListFilterRules = list);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The Sort / Count pane follows the filter pane's pattern: an Add Sort fieldset, a draggable
    /// rules list, then a Count fieldset.
    /// </summary>
    private void RenderSortCount(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ae-grid");
        builder.AddAttribute(2, "style", "grid-template-rows:auto auto auto; grid-template-columns:1fr;");

        builder.OpenElement(3, "fieldset");
        builder.AddAttribute(4, "style", "grid-row:1;grid-column:1;background-color:whitesmoke;");
        builder.AddMarkupContent(5, "<legend><b>Add Sort</b></legend>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "ae-grid");
        builder.AddAttribute(8, "style", "grid-template-columns:1fr;");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "ae-grid0");
        builder.AddAttribute(11, "style", "grid-row:1;grid-template-columns:auto auto 1fr;");
        builder.AddMarkupContent(12, "<div style=\"grid-column:1; align-self: center;\">Column</div>");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "grid-column:2;align-self: center;");
        AddCheckBox(builder, 15, "By Name", SortByName, value => SortByName = value, () => SortByName, SortByNameChanged);
        builder.CloseElement();
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "style", "grid-column:3; align-self: center;");
        // SortColumn is two-way bound with no select handler. In this fieldset, only the By Name
        // checkbox has a change callback.
        AddDropDown(builder, 18, SortColumns, SortColumn, value => SortColumn = value, () => SortColumn, null);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "ae-grid0");
        builder.AddAttribute(21, "style", "grid-row:2;margin-top:10px;grid-template-columns:1fr auto auto;");
        // Ascending and Descending send different actions, aeCore.g[769] and aeCore.g[770]. At the
        // time of the click, SortColumn holds whatever the dropdown last reported.
        AddActionButton(builder, 22, "btn btn-secondary ae-green", "grid-column:2;", null, aeCore.g[769], "Ascending");
        AddActionButton(builder, 23, "btn btn-secondary ae-green", "grid-column:3;", null, aeCore.g[770], "Descending");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "ae-grid0");
        builder.AddAttribute(26, "style", "grid-row:2;grid-template-columns:1fr auto auto;");
        builder.AddMarkupContent(27, "<div style=\"align-self: center;\"><b>Sorting Rules</b></div>");
        builder.AddMarkupContent(28, "<div style=\"grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
        AddActionButton(builder, 29, "ae-button-delete", "grid-column:3;align-self:center;", "delete", aeCore.g[771]);
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "style", "grid-row:3; grid-column:1");
        // As with the filter rules, no ValueChange handler is added, and the captured instance
        // goes through ListSortRules into a new ListSource.
        AddListBox(builder, 32, SortRules, "150px", true, SortRulesSelected, value => SortRulesSelected = value, () => SortRulesSelected, SortRulesChanged, false, list => ListSortRules = list);
        builder.CloseElement();

        builder.OpenElement(33, "fieldset");
        builder.AddAttribute(34, "style", "grid-row:4;grid-column:1;background-color:whitesmoke;");
        builder.AddMarkupContent(35, "<legend><b>Count</b></legend>");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "ae-grid");
        builder.AddAttribute(38, "style", "grid-template-columns:auto 1fr auto;");
        builder.AddMarkupContent(39, "<div style=\"grid-row:1; grid-column:1; align-self: center;\">Maximum Number of Rows</div>");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "style", "grid-row:1; grid-column:2;");
        // MaxRows is a string, so the textbox binds to it without conversion. The label beside it
        // gives 0 as the no-limit value.
        AddTextBox(builder, 42, MaxRows, value => MaxRows = value, () => MaxRows);
        builder.CloseElement();
        builder.AddMarkupContent(43, "<div style=\"grid-row:1; grid-column:3; align-self: center;\" class=\"ae-green-text\">0 for no limit</div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The output pane binds the folder, date format, base name, timestamp and file type, and shows
    /// an example name beneath them.
    /// </summary>
    private void RenderWriteToFile(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ae-grid");
        builder.AddAttribute(2, "style", "grid-template-rows:auto; grid-template-columns:1fr;");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "ae-grid0");
        builder.AddAttribute(5, "style", "grid-row:1; grid-template-columns:auto 1fr auto;");
        builder.AddMarkupContent(6, "<div style=\"grid-column:1;align-self:center;\"><b>Folder</b></div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "grid-column:2;align-self:center;");
        AddTextBox(builder, 9, OutputFolder, value => OutputFolder = value, () => OutputFolder);
        builder.CloseElement();
        // Browse and See Codes only send their actions, aeCore.g[773] and aeCore.g[774]. The
        // textboxes stay bound whatever those actions do.
        AddActionButton(builder, 10, "btn btn-secondary", "grid-column:3;align-self:center;", null, aeCore.g[773], "Browse...");
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "ae-grid0");
        builder.AddAttribute(13, "style", "grid-row:2;grid-template-columns: auto 1fr auto;");
        builder.AddMarkupContent(14, "<div style=\"grid-column:1;align-self:center;\"><b>Format for Dates in Data</b></div>");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "style", "grid-column:2;align-self:center;");
        AddTextBox(builder, 17, DateFormat, value => DateFormat = value, () => DateFormat);
        builder.CloseElement();
        AddActionButton(builder, 18, "btn btn-secondary", "grid-column:3;align-self:center;", null, aeCore.g[774], "See Codes");
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "ae-grid0");
        builder.AddAttribute(21, "style", "grid-row:3; grid-template-columns:1fr 1fr auto;");
        builder.AddMarkupContent(22, "<div style=\"grid-column:1;align-self:center;background-color:#C0FFC0;\"><b>Base File Name</b></div>");
        builder.AddMarkupContent(23, "<div style=\"grid-column:2;align-self:center;background-color:#C0FFC0;\"><b>Optional Timestamp</b></div>");
        builder.AddMarkupContent(24, "<div style=\"grid-column:3;align-self:center;background-color:#C0FFC0;\"><b>File Type</b></div>");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "style", "grid-row:2;grid-column:1;align-self:center;border:1px solid #C0FFC0;");
        AddTextBox(builder, 27, BaseFileName, value => BaseFileName = value, () => BaseFileName);
        builder.CloseElement();
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "style", "grid-row:2;grid-column:2;align-self:center;");
        AddTextBox(builder, 30, FileTimestamp, value => FileTimestamp = value, () => FileTimestamp);
        builder.CloseElement();
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "style", "grid-row:2;grid-column:3;align-self:center;");
        // This is the only AddDropDown call that sets Width. It passes a 150px popup height and a
        // 125px width.
        AddDropDown(builder, 33, FileTypes, FileType, value => FileType = value, () => FileType, null, "150px", "125px");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "style", "grid-row:4;color:forestgreen;");
        builder.AddContent(36, "Example file name: ");
        // ExampleFileName reads the same field as BaseFileName, so it repeats the base name as
        // typed. Because the textbox callback targets this component, each reported change
        // re-renders the component and updates this line.
        builder.AddContent(37, ExampleFileName);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps one AccordionItem in a region keyed by the caller's sequence, so the inner numbers 0
    /// to 3 can repeat for each item. Expanded is set only when true; otherwise the component's
    /// default applies.
    /// </summary>
    private void AddAccordionItem(RenderTreeBuilder builder, int sequence, string header, RenderFragment content, bool expanded = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AccordionItem>(0);
        if (expanded)
        {
            builder.AddComponentParameter(1, "Expanded", true);
        }
        // The header fragment captures the header string, so each item renders its own text.
        builder.AddComponentParameter(2, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, header)));
        builder.AddComponentParameter(3, "ContentTemplate", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a plain button. Style, title and text are added only when non-null, so a null
    /// argument omits the attribute or content entirely. The click callback is created with this
    /// component as receiver, so ComponentBase re-renders the component after RunActionAsync
    /// completes. For example, the refresh button passes a null style, the title refresh and a null
    /// text, giving a button with only class, title and onclick.
    /// </summary>
    private void AddActionButton(RenderTreeBuilder builder, int sequence, string cssClass, string style, string title, string action, string text = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", cssClass);
        if (style != null)
        {
            builder.AddAttribute(2, "style", style);
        }
        if (title != null)
        {
            builder.AddAttribute(3, "title", title);
        }
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RunActionAsync(action)));
        if (text != null)
        {
            builder.AddContent(5, text);
        }
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Binds an SfCheckBox&lt;bool&gt;. Checked, CheckedChanged and CheckedExpression together form
    /// the two-way binding. The caller's onChange handler is attached separately as an onchange
    /// attribute, alongside the binding.
    /// </summary>
    private void AddCheckBox(RenderTreeBuilder builder, int sequence, string label, bool isChecked, Action<bool> checkedChanged, Expression<Func<bool>> checkedExpression, Func<ChangeEventArgs, Task> onChange)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(0);
        builder.AddAttribute(1, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "Checked", isChecked);
        builder.AddComponentParameter(4, "CheckedChanged", EventCallback.Factory.Create<bool>(this, checkedChanged));
        builder.AddComponentParameter(5, "CheckedExpression", checkedExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Binds one SfRadioButton&lt;string&gt;. Checked receives the group's current value, and the
    /// button shows as selected when that equals its own Value. Name groups the buttons so the
    /// browser keeps one choice per group.
    /// </summary>
    private void AddRadioButton(RenderTreeBuilder builder, int sequence, string value, string name, string label, string checkedValue, Action<string> checkedChanged, Expression<Func<string>> checkedExpression, Func<ChangeEventArgs, Task> onChange)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Syncfusion.Blazor.Buttons.SfRadioButton<string>>(0);
        builder.AddAttribute(1, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
        builder.AddComponentParameter(2, "Value", value);
        builder.AddComponentParameter(3, "Name", name);
        builder.AddComponentParameter(4, "Label", label);
        builder.AddComponentParameter(5, "Checked", checkedValue);
        builder.AddComponentParameter(6, "CheckedChanged", EventCallback.Factory.Create<string>(this, checkedChanged));
        builder.AddComponentParameter(7, "CheckedExpression", checkedExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Two-way binds an SfTextBox: Value shows the current string, and ValueChanged writes edits
    /// back through the caller's setter.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, int sequence, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.AddComponentParameter(3, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Value is always passed, but ValueChanged and ValueExpression are added only when a setter is
    /// given, so callers passing null get a one-way list. When a select handler is given, it is
    /// attached through a DropDownListEvents child in ChildContent. Width is added only when
    /// non-null, and the popup height defaults to 300px.
    /// </summary>
    private void AddDropDown(RenderTreeBuilder builder, int sequence, IEnumerable<string> dataSource, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression, Func<SelectEventArgs<string>, Task> onValueSelect, string popupHeight = "300px", string width = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SfDropDownList<string, string>>(0);
        builder.AddComponentParameter(1, "DataSource", dataSource);
        builder.AddComponentParameter(2, "PopupHeight", popupHeight);
        if (width != null)
        {
            builder.AddComponentParameter(3, "Width", width);
        }
        builder.AddComponentParameter(4, "Value", value);
        if (valueChanged != null)
        {
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
        }
        if (onValueSelect != null)
        {
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(events =>
            {
                events.OpenComponent<DropDownListEvents<string, string>>(0);
                events.AddComponentParameter(1, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, onValueSelect));
                events.CloseComponent();
            }));
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The list box always gets two-way Value binding. A non-null onValueChange adds a
    /// ListBoxEvents child. showCheckbox chooses checkbox selection; otherwise the selection mode
    /// is Multiple.
    /// </summary>
    private void AddListBox(RenderTreeBuilder builder, int sequence, IEnumerable<string> dataSource, string height, bool allowDragAndDrop, string[] value, Action<string[]> valueChanged, Expression<Func<string[]>> valueExpression, Func<ListBoxChangeEventArgs<string[], string>, Task> onValueChange, bool showCheckbox, Action<SfListBox<string[], string>> captureReference)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SfListBox<string[], string>>(0);
        builder.AddComponentParameter(1, "DataSource", dataSource);
        builder.AddComponentParameter(2, "Height", height);
        if (allowDragAndDrop)
        {
            builder.AddComponentParameter(3, "AllowDragAndDrop", true);
        }
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string[]>(this, valueChanged));
        builder.AddComponentParameter(6, "ValueExpression", valueExpression);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(settings =>
        {
            if (onValueChange != null)
            {
                settings.OpenComponent<ListBoxEvents<string[], string>>(0);
                settings.AddComponentParameter(1, "ValueChange", EventCallback.Factory.Create<ListBoxChangeEventArgs<string[], string>>(this, onValueChange));
                settings.CloseComponent();
            }
            settings.OpenComponent<ListBoxSelectionSettings>(2);
            if (showCheckbox)
            {
                settings.AddComponentParameter(3, "ShowCheckbox", true);
            }
            else
            {
                settings.AddComponentParameter(4, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
            }
            settings.CloseComponent();
        }));
        if (captureReference != null)
        {
            // The capture callback receives the component instance once it exists, and casts it to
            // the list box type before handing it to the caller's action.
            builder.AddComponentReferenceCapture(8, reference => captureReference((SfListBox<string[], string>)reference));
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }
    // The names the render tree uses, joined to the members that hold the state and do the work.
    private string StatusText => Ae5y6kz;

    /// <summary>
    /// Properties with setters back the two-way bindings. The read-only ones feed data sources or
    /// one-way controls.
    /// </summary>
    private bool PivotByName { get => Aeq7wY; set => Aeq7wY = value; }
    private IEnumerable<string> PivotColumnList => AeJjZ;
    private string PivotColumn => AeVy;
    private bool IsPivotSet => AeVzB;
    private IEnumerable<string> PivotKeepColumns => Ae1q0gy;
    private IEnumerable<string> PivotCellValueColumns => Ae0x9kj;
    private string PivotCellValueColumn => Ae9qq8v;
    private IEnumerable<string> PivotAggregations => Ae0qBV;
    private string PivotAggregation => AeJZ;

    private string ArrangeOption { get => Aeqzgz; set => Aeqzgz = value; }
    private IEnumerable<string> ArrangeColumns => AebXb;
    /// <summary>
    /// This is written only by the reference capture of the draggable Arrange list.
    /// </summary>
    private SfListBox<string[], string> ListArrangeColumns { get => AeVX9v; set => AeVX9v = value; }
    /// <summary>
    /// A new array is built on each read, so each render hands the dropdown a fresh DataSource
    /// instance.
    /// </summary>
    private IEnumerable<string> ArrangeSortByList => new[] { aeCore.g[795], aeCore.g[797], aeCore.g[799] };
    private string ArrangeSortBy { get => Ae8yk; set => Ae8yk = value; }
    // Only aeCore.g[313] writes a line; the page's "none" choice stands for the other order.
    private IEnumerable<string> ArrangeSortOrderList => new[] { Ae6qjQX, aeCore.g[313] };

    private bool FilterByName { get => Ae3qb7q; set => Ae3qb7q = value; }
    private IEnumerable<string> FilterColumns => AeJvq;
    private string FilterColumn { get => Aey0y; set => Aey0y = value; }
    private IEnumerable<string> FilterCriteriaList => AeJQg;
    private string FilterCriteria { get => AevB; set => AevB = value; }
    private string FilterValue { get => AeK6vG; set => AeK6vG = value; }
    private IEnumerable<string> FilterRules => AeXGg;
    // The blocks are built from the rule lists as they show, read back through the engine.
    private SfListBox<string[], string> ListFilterRules { get => AexJ0w; set { AexJ0w = value; AeqWZ6y.Aeq4z1z7b.AeJu = new ListSource() { AeQ3jA = value }; } }
    // The rule lists' selection is bound; nothing else runs when it changes.
    private Func<ListBoxChangeEventArgs<string[], string>, Task> FilterRulesChanged => null;

    private IEnumerable<string> SortColumns => AexkX;
    private string SortColumn { get => AeQQB; set => AeQQB = value; }
    private IEnumerable<string> SortRules => AevZY;
    /// <summary>
    /// The getter returns null until a ListSource has been stored. Each captured instance is
    /// wrapped in a new ListSource. Unlike ListFilterRules, the instance is not also kept in a
    /// separate field.
    /// </summary>
    private SfListBox<string[], string> ListSortRules { get => AeqWZ6y.Aeq4z1z7b.Aet1?.AeQ3jA; set => AeqWZ6y.Aeq4z1z7b.Aet1 = new ListSource() { AeQ3jA = value }; }
    /// <summary>
    /// This is also null, so the sorting rules list gets no ListBoxEvents child.
    /// </summary>
    private Func<ListBoxChangeEventArgs<string[], string>, Task> SortRulesChanged => null;
    private string MaxRows { get => Aev4jK; set => Aev4jK = value; }

    private string OutputFolder { get => Ae0vJ3b; set => Ae0vJ3b = value; }
    private string DateFormat { get => AevjV; set => AevjV = value; }
    private string BaseFileName { get => AeBvg; set => AeBvg = value; }
    private string FileTimestamp { get => AekbQ; set => AekbQ = value; }
    /// <summary>
    /// Two fixed entries, rebuilt on each read like ArrangeSortByList.
    /// </summary>
    private IEnumerable<string> FileTypes => new[] { aeCore.g[326], aeCore.g[73] };
    private string FileType { get => Aeqbx; set => Aeqbx = value; }
    // The file the write block names.
    private string ExampleFileName => AeBvg;
}
