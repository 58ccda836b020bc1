/*
 * Builds the whole interface of a Google Analytics 4 report wizard directly with a
 * RenderTreeBuilder: a header with a title and status text, a content area, and a footer of
 * buttons. The content area shows either a two-step login panel or an accordion of nine query
 * sections, chosen by the isLoggingIn field; the footer reads the same field to hide its OK and
 * Cancel buttons. Each section method writes into the builder it is handed, and the Add* helpers
 * at the end emit Syncfusion inputs whose Value, ValueChanged and expression parameters bind each
 * control two-way to a field of this partial class. Buttons pass a g[] entry or a plain string to
 * an On*Button handler, and every EventCallback is created with this as receiver, so the component
 * re-renders after each handler or field update. Sequence numbers are hard-coded and ascend
 * through the file: a helper takes a base number and uses fixed offsets above it, and the caller's
 * next number is normally placed past that range.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using FieldItem = PririTia.belveVia.AeqxJZ;

namespace PririTia.belveVia
{
    public partial class GA4Reports : ComponentBase
    {
        /// <summary>
        /// Blazor calls this on every render of the component. It produces the same nested layout
        /// each time, and only the fields it reads change what appears. Every OpenElement or
        /// OpenComponent here and in the section methods is paired with a Close call in reverse
        /// order; a missing or extra Close leaves the frame tree unbalanced and rendering fails.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The root container holds three siblings: the header, the content div and the footer.
            // It is closed last, after BuildFooter has run, so the footer sits inside it.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            // The header shows the fixed title as static markup, followed by a div whose style and
            // text come from the statusStyle and statusText fields, so updating those fields and
            // re-rendering changes the status display.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Google Analytics 4 Report</b></div>");
            builder.OpenElement(5, "div");
            // The fixed align-self declaration comes first and statusStyle is appended after it,
            // so statusStyle must hold CSS declarations. If statusStyle is null, C# concatenation
            // adds nothing and only the fixed part remains.
            builder.AddAttribute(6, "style", "align-self:center; " + statusStyle);
            // AddContent emits statusText as text, so any markup in it is shown encoded rather
            // than interpreted. The static header and help texts use AddMarkupContent instead,
            // because those strings are fixed HTML written in this file.
            builder.AddContent(7, statusText);
            builder.CloseElement();
            builder.CloseElement();

            // Sequence 8 is skipped. The numbers only need to stay the same for a given source
            // position and rise through the method for Blazor's diff to match frames between
            // renders, so gaps are harmless.
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "aewiz-content");
            builder.AddAttribute(11, "style", "padding:10px;");
            // The spinner is added ahead of the panel, not in place of it, so while IsBusy is true
            // the login panel or accordion still renders below the spinner and stays usable.
            if (IsBusy)
            {
                builder.AddMarkupContent(12, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            // Exactly one of the two panels renders on each pass. When isLoggingIn flips and the
            // component re-renders, the other panel's frames replace this one's inside the same
            // content div.
            if (isLoggingIn)
            {
                BuildLoginPanel(builder);
            }
            else
            {
                BuildQueryAccordion(builder);
            }
            builder.CloseElement();

            // BuildFooter runs after the content div has been closed, so the footer is a sibling
            // of the content area rather than a child of it, and it is still closed inside the
            // root container.
            BuildFooter(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out the login flow as two numbered fieldsets: the first shows loginUrl, the second
        /// edits referenceName. OK and Cancel both call OnLoginButton and differ only in the g[]
        /// entry they pass, so the handler decides from that argument what to do. The two text
        /// boxes can be disabled through the loginUrlEnabled and referenceNameEnabled fields.
        /// </summary>
        private void BuildLoginPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "ae-grid0");
            // Five rows: the intro text, step one, step two, the Cancel button in row 4, and a
            // final 1fr row that takes up any leftover height.
            builder.AddAttribute(15, "style", "grid-template-rows:auto auto auto auto 1fr;");
            builder.AddMarkupContent(16, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

            builder.OpenElement(17, "fieldset");
            // The step's background comes from loginStepOneColor, concatenated after
            // background-color:, so changing that field and re-rendering recolours step one
            // without touching the layout; step two uses loginStepTwoColor the same way.
            builder.AddAttribute(18, "style", "grid-row:2;grid-column:1;background-color:" + loginStepOneColor);
            builder.AddMarkupContent(19, "<legend>1. Opening a Browser Window</legend>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "ae-grid");
            builder.AddAttribute(22, "style", "grid-template-rows:auto auto;");
            builder.AddMarkupContent(23, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "grid-row:2;");
            // Because enabled is passed, AddTextBox spends one extra number: the text box opens at
            // 26, Enabled takes 27, Value 28, ValueChanged 29 and ValueExpression 30, which is why
            // the next fieldset starts at 32.
            AddTextBox(builder, 26, loginUrl, v => loginUrl = v, () => loginUrl, enabled: loginUrlEnabled);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(32, "fieldset");
            builder.AddAttribute(33, "style", "grid-row:3;grid-column:1;background-color:" + loginStepTwoColor);
            builder.AddMarkupContent(34, "<legend>2. Assigning a Reference Name</legend>");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "ae-grid");
            builder.AddAttribute(37, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
            builder.AddMarkupContent(38, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
            builder.AddMarkupContent(39, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "grid-row:2;grid-column:2;");
            // The same extra Enabled number applies here: 42 opens the box, 43 is Enabled, and 44
            // to 46 hold the binding, so the OK button can start at 48. Typing writes straight
            // into referenceName through the setter lambda.
            AddTextBox(builder, 42, referenceName, v => referenceName = v, () => referenceName, enabled: referenceNameEnabled);
            builder.CloseElement();
            // The grid template declares only two columns, so grid-column:3 makes CSS add an
            // implicit third column to the right of the text box. The button uses numbers 48 to
            // 52.
            AddTextButton(builder, 48, "btn btn-secondary ae-green", "grid-column:3; grid-row:2;", "OK", () => OnLoginButton(aeCore.g[985]));
            builder.CloseElement();
            builder.CloseElement();

            // Cancel sits in row 4 of the outer grid, outside both fieldsets, and is shown during
            // the whole login flow. It sends g[984] where OK sends g[985].
            AddTextButton(builder, 54, "btn btn-secondary ae-red", "grid-row:4;grid-column:1;justify-self:start;", "Cancel Login", () => OnLoginButton(aeCore.g[984]));
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the nine query sections in one Syncfusion accordion. ExpandMode.Single lets only
        /// one item be open, so opening a section collapses the previously open one.
        /// ExpandedIndices is bound two-way to expandedIndices, so which section is open survives
        /// re-renders caused by other fields changing.
        /// </summary>
        private void BuildQueryAccordion(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfAccordion>(59);
            builder.AddComponentParameter(60, "ExpandMode", Syncfusion.Blazor.Navigations.ExpandMode.Single);
            builder.AddComponentParameter(61, "ExpandedIndices", expandedIndices);
            // Writing the accordion's new indices back is needed because the parameter is re-sent
            // on every render; without the write-back, the next render would push the old
            // expandedIndices value and snap the accordion back to the previous section.
            builder.AddComponentParameter(62, "ExpandedIndicesChanged", EventCallback.Factory.Create<int[]>(this, v => expandedIndices = v));
            builder.AddAttribute(63, "ChildContent", (RenderFragment)(accordion =>
            {
                // The accordion's ChildContent holds one AccordionItems component, whose own
                // ChildContent lists the items in display order; each AddAccordionItem call adds
                // one AccordionItem component.
                accordion.OpenComponent<AccordionItems>(64);
                accordion.AddAttribute(65, "ChildContent", (RenderFragment)(items =>
                {
                    // Accounts is the only item passed expanded: true, so it starts open. With
                    // base 66 the helper uses 67 for Expanded, 68 for the header template, 69 for
                    // the header text and 70 for the content, and BuildAccountsSection starts at
                    // 71.
                    AddAccordionItem(items, 66, "Accounts *", BuildAccountsSection, expanded: true);
                    // Without expanded the helper uses one number fewer: base 179 gives 180 for
                    // the header template, 181 for the header text and 182 for the content, so
                    // BuildPresetReportsSection begins at 183. The other bases follow the same
                    // pattern, such as 204 leading to 208.
                    AddAccordionItem(items, 179, "Preset Reports", BuildPresetReportsSection);
                    AddAccordionItem(items, 204, "Fields *", BuildFieldsSection);
                    AddAccordionItem(items, 317, "Dates *", BuildDatesSection);
                    AddAccordionItem(items, 512, "Date Comparison", BuildDateComparisonSection);
                    AddAccordionItem(items, 660, "Filters", BuildFiltersSection);
                    AddAccordionItem(items, 792, "Sort / Count", BuildSortSection);
                    AddAccordionItem(items, 887, "Options", BuildOptionsSection);
                    AddAccordionItem(items, 980, "Edit Dynamic Calculated Metrics", BuildCalculatedMetricsSection);
                }));
                accordion.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two fieldsets: the login account (add, pick, refresh, delete, or typed value)
        /// and the GA account plus property, followed by a copy row. Each dropdown writes its
        /// choice into a field through ValueChanged and also raises an OnValueSelect handler, so a
        /// pick both stores the value and lets the handler react to it. Its icon buttons all call
        /// OnAccountsButton with different g[] entries.
        /// </summary>
        private void BuildAccountsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "ae-grid0");
            builder.AddAttribute(73, "style", "grid-template-columns:1fr auto;");

            builder.OpenElement(74, "fieldset");
            builder.AddAttribute(75, "style", "grid-row:1; grid-column:1/span 2;background-color:whitesmoke;");
            builder.AddMarkupContent(76, "<legend><b>Login Account *</b></legend>");
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "ae-grid");
            builder.AddAttribute(79, "style", "grid-template-columns:auto auto 1fr auto auto;");
            // AddIconButton spends numbers 80 to 84. The button spans all five columns of row 1
            // and has no text content; only its CSS class and its title tooltip identify it.
            AddIconButton(builder, 80, "grid-row:1;grid-column:1/span 5;", "ae-button-googlelogin", "add", () => OnAccountsButton(aeCore.g[972]));
            builder.AddMarkupContent(86, "<div style=\"grid-row:2;grid-column:1;align-self:center;\">Account</div>");
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "style", "grid-row:2;grid-column:2/span 2;");
            // Login accounts are plain strings, so the displayed text and the stored value are the
            // same string. FilterType.Contains matches the typed text anywhere in an item, so
            // typing a fragment from the middle of an account name still finds it.
            builder.OpenComponent<SfDropDownList<string, string>>(89);
            builder.AddComponentParameter(90, "DataSource", loginAccounts);
            builder.AddComponentParameter(91, "AllowFiltering", true);
            builder.AddComponentParameter(92, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(93, "PopupHeight", "250px");
            // Value, ValueChanged and ValueExpression together form the two-way binding: Value
            // pushes selectedLoginAccount into the list on each render, ValueChanged writes the
            // user's pick back, and ValueExpression identifies the bound field to the component.
            builder.AddComponentParameter(94, "Value", selectedLoginAccount);
            builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<string>(this, v => selectedLoginAccount = v));
            builder.AddComponentParameter(96, "ValueExpression", (Expression<Func<string>>)(() => selectedLoginAccount));
            // The events component inside ChildContent wires OnValueSelect to
            // OnLoginAccountSelect. This fires alongside the ValueChanged setter, so the handler
            // can react to a pick while the setter only stores it.
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListEvents<string, string>>(98);
                content.AddComponentParameter(99, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, OnLoginAccountSelect));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // Refresh and delete sit in columns 4 and 5 of row 2, beside the dropdown that spans
            // columns 2 and 3. Both go through OnAccountsButton, with g[975] and g[977].
            AddIconButton(builder, 101, "grid-row:2;grid-column:4;align-self: center;", "ae-button-refresh", "refresh", () => OnAccountsButton(aeCore.g[975]));
            AddIconButton(builder, 107, "grid-row:2; grid-column:5; align-self: center;", "ae-button-delete", "delete", () => OnAccountsButton(aeCore.g[977]));
            builder.AddMarkupContent(113, "<div style=\"grid-row:3; grid-column: 2; align-self:center;\">or value</div>");
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "style", "grid-row:3; grid-column: 3/span 2;");
            // The free-text alternative sends its edits through OnLoginAccountValueChanged instead
            // of a plain setter lambda, and it passes no ValueExpression, unlike the text boxes
            // built by AddTextBox.
            builder.OpenComponent<SfTextBox>(116);
            builder.AddComponentParameter(117, "Value", loginAccountValue);
            builder.AddComponentParameter(118, "ValueChanged", EventCallback.Factory.Create<string>(this, OnLoginAccountValueChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(120, "fieldset");
            builder.AddAttribute(121, "style", "grid-column:1/span 2;background-color:whitesmoke;");
            builder.AddMarkupContent(122, "<legend><b>GA Account/Property *</b></legend>");
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "ae-grid");
            builder.AddAttribute(125, "style", "grid-template-columns:auto auto 1fr auto;");
            builder.AddMarkupContent(126, "<div style=\"grid-row:1;grid-column:1;align-self:center;\">Account</div>");
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "style", "grid-row:1; grid-column: 2/span 3;");
            // GA accounts are Item objects. The field settings inside ChildContent map the Key
            // property to the value and the Value property to the shown text, so an item with Key
            // k1 and Value Main shows Main and sets selectedGaAccount to k1.
            builder.OpenComponent<SfDropDownList<string, Item>>(129);
            builder.AddComponentParameter(130, "PopupHeight", "300px");
            builder.AddComponentParameter(131, "AllowFiltering", true);
            builder.AddComponentParameter(132, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(133, "DataSource", gaAccounts);
            builder.AddComponentParameter(134, "Value", selectedGaAccount);
            builder.AddComponentParameter(135, "ValueChanged", EventCallback.Factory.Create<string>(this, v => selectedGaAccount = v));
            builder.AddComponentParameter(136, "ValueExpression", (Expression<Func<string>>)(() => selectedGaAccount));
            builder.AddAttribute(137, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(138);
                content.AddComponentParameter(139, "Value", "Key");
                content.AddComponentParameter(140, "Text", "Value");
                content.CloseComponent();
                // OnGaAccountSelect receives the whole selected Item through SelectEventArgs, not
                // only its key, so the handler can read both Key and Value.
                content.OpenComponent<DropDownListEvents<string, Item>>(142);
                content.AddComponentParameter(143, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<Item>>(this, OnGaAccountSelect));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(145, "<div style=\"grid-row:2;grid-column:1;align-self:center;\">Property</div>");
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "style", "grid-row:2; grid-column: 2/span 3;");
            // The property dropdown mirrors the account dropdown: it uses the same Key and Value
            // mapping, binds to selectedGaProperty, and raises OnGaPropertySelect on a pick. Its
            // items come from gaProperties.
            builder.OpenComponent<SfDropDownList<string, Item>>(148);
            builder.AddComponentParameter(149, "PopupHeight", "300px");
            builder.AddComponentParameter(150, "AllowFiltering", true);
            builder.AddComponentParameter(151, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(152, "DataSource", gaProperties);
            builder.AddComponentParameter(153, "Value", selectedGaProperty);
            builder.AddComponentParameter(154, "ValueChanged", EventCallback.Factory.Create<string>(this, v => selectedGaProperty = v));
            builder.AddComponentParameter(155, "ValueExpression", (Expression<Func<string>>)(() => selectedGaProperty));
            builder.AddAttribute(156, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(157);
                content.AddComponentParameter(158, "Value", "Key");
                content.AddComponentParameter(159, "Text", "Value");
                content.CloseComponent();
                content.OpenComponent<DropDownListEvents<string, Item>>(161);
                content.AddComponentParameter(162, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<Item>>(this, OnGaPropertySelect));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(164, "<div style=\"grid-row:3; grid-column: 2; align-self:center;\">or value</div>");
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "style", "grid-row:3; grid-column: 3;");
            // Typed property values go to OnPropertyValueChanged. The placeholder shows the two
            // forms the box is meant to accept, a dotted account and property pair or a property
            // alone; what is done with the text is up to that handler.
            builder.OpenComponent<SfTextBox>(167);
            builder.AddComponentParameter(168, "Value", propertyValue);
            builder.AddComponentParameter(169, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPropertyValueChanged));
            builder.AddComponentParameter(170, "Placeholder", "e.g. accountId.propertyId or propertyId");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The copy hint and its button are direct children of the section grid rather than of
            // a fieldset, so they take columns 1 and 2 of its 1fr auto template, with the hint
            // right-aligned against the button.
            builder.AddMarkupContent(172, "<div class=\"ae-text-green\" style=\"grid-column:1;align-self:center;justify-self:end;\">copy the accounts/properties to the clipboard</div>");
            AddIconButton(builder, 173, "grid-column:2;", "ae-button-copy", "copy", () => OnAccountsButton(aeCore.g[1133]));
            builder.CloseElement();
        }

        /// <summary>
        /// Shows a single grouped list of preset reports bound to selectedPresetReport. Nothing
        /// else is rendered in this section, so its whole effect comes through the ValueChanged
        /// callback below.
        /// </summary>
        private void BuildPresetReportsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(183, "div");
            builder.AddAttribute(184, "class", "ae-grid0");
            builder.AddAttribute(185, "style");
            builder.AddMarkupContent(186, "<div class=\"ae-text-green\" style>Select a preset report to preselect field, date and sorting options</div>");
            builder.OpenElement(187, "div");
            builder.AddAttribute(188, "style", "grid-row:2;");
            // The preset list's items hold the preset in Id and its group in Name, so it groups by
            // Name and uses Id as both text and value. Picking one applies the preset.
            builder.OpenComponent<SfListBox<string, FieldItem>>(189);
            // The list reads presetReports on each render, so replacing that collection and
            // re-rendering refreshes the choices.
            builder.AddComponentParameter(190, "DataSource", presetReports);
            builder.AddComponentParameter(191, "Height", "300px");
            builder.AddComponentParameter(192, "Value", selectedPresetReport);
            // The field is assigned before ApplyPresetReportAsync is called, so that method sees
            // the new preset. Because the lambda returns the task, the EventCallback awaits it,
            // and Blazor re-renders once it completes, showing whatever the preset changed.
            builder.AddComponentParameter(193, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { selectedPresetReport = v; return ApplyPresetReportAsync(); }));
            builder.AddComponentParameter(194, "ValueExpression", (Expression<Func<string>>)(() => selectedPresetReport));
            builder.AddAttribute(195, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxFieldSettings>(196);
                content.AddComponentParameter(197, "GroupBy", "Name");
                content.AddComponentParameter(198, "Text", "Id");
                content.AddComponentParameter(199, "Value", "Id");
                content.CloseComponent();
                // Single selection mode lets the string-typed Value hold one preset Id; the list
                // boxes in other sections use string[] for multiple selection instead.
                content.OpenComponent<ListBoxSelectionSettings>(201);
                content.AddComponentParameter(202, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Single);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Splits a six-column grid into a dimension half (columns 1 to 3) and a metric half
        /// (columns 4 to 6). Row 1 holds the calculated-metric checkbox and edit button, row 2 the
        /// add dropdowns, row 3 the headings and delete buttons, row 4 the two reorderable lists,
        /// and row 5 a note across the full width.
        /// </summary>
        private void BuildFieldsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(208, "div");
            builder.AddAttribute(209, "class", "ae-grid");
            builder.AddAttribute(210, "style", "grid-template-columns:1fr auto auto 1fr auto auto;");

            builder.OpenElement(211, "div");
            builder.AddAttribute(212, "style", "grid-row:2; grid-column:1/span 3;");
            // The add-dimension dropdown has no Value binding; a pick reaches the class only
            // through OnDimensionSelect and the Closed event. The placeholder therefore shows
            // whenever the component itself holds no selection.
            builder.OpenComponent<SfDropDownList<string, FieldItem>>(213);
            builder.AddComponentParameter(214, "DataSource", dimensionChoices);
            builder.AddComponentParameter(215, "AllowFiltering", true);
            builder.AddComponentParameter(216, "PopupHeight", "300px");
            builder.AddComponentParameter(217, "Placeholder", "add dimension");
            builder.AddComponentParameter(218, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddAttribute(219, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(220);
                // GroupBy Category puts the choices under category headings. Name is the text
                // shown and Id is the value passed in the select event, so two fields with the
                // same display name can still be told apart by Id.
                content.AddComponentParameter(221, "GroupBy", "Category");
                content.AddComponentParameter(222, "Text", "Name");
                content.AddComponentParameter(223, "Value", "Id");
                content.CloseComponent();
                content.OpenComponent<DropDownListEvents<string, FieldItem>>(225);
                content.AddComponentParameter(226, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<FieldItem>>(this, OnDimensionSelect));
                content.AddComponentParameter(227, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ClosedEventArgs>(this, OnDimensionDropDownClosed));
                content.CloseComponent();
            }));
            // The reference capture comes after every parameter because Blazor requires attribute
            // frames to directly follow the component's open frame. dimensionDropDown is filled in
            // only after rendering, so it is null until the first render completes.
            builder.AddComponentReferenceCapture(228, reference => dimensionDropDown = (SfDropDownList<string, FieldItem>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(230, "<div style=\"grid-row:3;grid-column:1;\"><b>Dimensions</b></div>");
            builder.AddMarkupContent(231, "<div style=\"grid-row:3;grid-column:2;justify-self:end;color:forestgreen;\">drag and drop to reorder</div>");
            // Deletes from the dimension side through OnFieldsButton(g[1141]); the metric side's
            // delete button sends g[1142] instead.
            AddIconButton(builder, 232, "grid-row:3;grid-column:3;align-self:center;", "ae-button-delete", "delete", () => OnFieldsButton(aeCore.g[1141]));

            builder.OpenElement(238, "div");
            builder.AddAttribute(239, "style", "grid-row:4;grid-column:1/span 3");
            // reportDimensions fills the list, and drag and drop lets the user reorder its rows.
            // With multiple selection, Value is a string[] of the highlighted items' Ids, kept in
            // highlightedDimensions through the binding.
            builder.OpenComponent<SfListBox<string[], FieldItem>>(240);
            builder.AddComponentParameter(241, "DataSource", reportDimensions);
            builder.AddComponentParameter(242, "Height", "200px");
            builder.AddComponentParameter(243, "AllowDragAndDrop", true);
            builder.AddComponentParameter(244, "Value", highlightedDimensions);
            builder.AddComponentParameter(245, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedDimensions = v));
            builder.AddComponentParameter(246, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedDimensions));
            builder.AddAttribute(247, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxFieldSettings>(248);
                content.AddComponentParameter(249, "Text", "Name");
                content.AddComponentParameter(250, "Value", "Id");
                content.CloseComponent();
                content.OpenComponent<ListBoxSelectionSettings>(252);
                content.AddComponentParameter(253, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            // dimensionListBox gives the class's handlers access to the list component instance
            // itself, in addition to the highlighted Ids held in the bound field.
            builder.AddComponentReferenceCapture(254, reference => dimensionListBox = (SfListBox<string[], FieldItem>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(256, "div");
            builder.AddAttribute(257, "style", "grid-row:1;grid-column:4/span 2;");
            // AddCheckBox spends 258 to 262, and the edit button follows at 264.
            AddCheckBox(builder, 258, "Include dynamic calculated metrics", includeCalculatedMetrics, v => includeCalculatedMetrics = v, () => includeCalculatedMetrics);
            builder.CloseElement();
            // The style sets grid-column twice; CSS uses the later declaration, so the edit button
            // lands in column 6 of row 1.
            AddIconButton(builder, 264, "grid-column:1;grid-column:6;", "ae-button-edit", "edit", () => OnFieldsButton(aeCore.g[1143]));

            builder.OpenElement(270, "div");
            builder.AddAttribute(271, "style", "grid-row:2; grid-column:4/span 3;");
            // The add-metric dropdown mirrors the dimension one: it takes its choices from
            // metricChoices, is grouped by Category, raises OnMetricSelect and
            // OnMetricDropDownClosed, and is captured into metricDropDown.
            builder.OpenComponent<SfDropDownList<string, FieldItem>>(272);
            builder.AddComponentParameter(273, "DataSource", metricChoices);
            builder.AddComponentParameter(274, "AllowFiltering", true);
            builder.AddComponentParameter(275, "PopupHeight", "300px");
            builder.AddComponentParameter(276, "Placeholder", "add metric");
            builder.AddComponentParameter(277, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddAttribute(278, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(279);
                content.AddComponentParameter(280, "GroupBy", "Category");
                content.AddComponentParameter(281, "Text", "Name");
                content.AddComponentParameter(282, "Value", "Id");
                content.CloseComponent();
                content.OpenComponent<DropDownListEvents<string, FieldItem>>(284);
                content.AddComponentParameter(285, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<FieldItem>>(this, OnMetricSelect));
                content.AddComponentParameter(286, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ClosedEventArgs>(this, OnMetricDropDownClosed));
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(287, reference => metricDropDown = (SfDropDownList<string, FieldItem>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(289, "<div style=\"grid-row:3;grid-column:4;\"><b>Metrics *</b></div>");
            builder.AddMarkupContent(290, "<div style=\"grid-row:3;grid-column:5;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            AddIconButton(builder, 291, "grid-row:3;grid-column:6; align-self: center;", "ae-button-delete", "delete", () => OnFieldsButton(aeCore.g[1142]));

            builder.OpenElement(297, "div");
            builder.AddAttribute(298, "style", "grid-row:4;grid-column:4/span 3;");
            // The metric list is built the same way as the dimension list, with reportMetrics as
            // data, highlightedMetrics as the bound selection and metricListBox as the captured
            // reference.
            builder.OpenComponent<SfListBox<string[], FieldItem>>(299);
            builder.AddComponentParameter(300, "DataSource", reportMetrics);
            builder.AddComponentParameter(301, "Height", "200px");
            builder.AddComponentParameter(302, "AllowDragAndDrop", true);
            builder.AddComponentParameter(303, "Value", highlightedMetrics);
            builder.AddComponentParameter(304, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedMetrics = v));
            builder.AddComponentParameter(305, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedMetrics));
            builder.AddAttribute(306, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxFieldSettings>(307);
                content.AddComponentParameter(308, "Text", "Name");
                content.AddComponentParameter(309, "Value", "Id");
                content.CloseComponent();
                content.OpenComponent<ListBoxSelectionSettings>(311);
                content.AddComponentParameter(312, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(313, reference => metricListBox = (SfListBox<string[], FieldItem>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(315, "<div style=\"grid-row:5;grid-column:1/span 6;color:forestgreen;\">Annotation fields require a Date column</div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Puts the date inputs in a two-tab Syncfusion tab strip. SelectedItem is bound two-way to
        /// dateTabIndex, and the index follows TabItem order, so 0 means Preset Range and 1 means
        /// Date Range. Both tabs keep their own fields, and this method clears neither when the tab
        /// changes.
        /// </summary>
        private void BuildDatesSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(321);
            builder.AddComponentParameter(322, "SelectedItem", dateTabIndex);
            builder.AddComponentParameter(323, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, v => dateTabIndex = v));
            builder.AddAttribute(324, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabItems>(325);
                tab.AddAttribute(326, "ChildContent", (RenderFragment)(tabItems =>
                {
                    tabItems.OpenComponent<TabItem>(327);
                    // The header templates are tiny inline fragments holding only text. The
                    // content templates are method groups converted to RenderFragment, so each
                    // tab's builder method runs with the tab's own builder whenever that tab
                    // renders its content.
                    tabItems.AddAttribute(328, "HeaderTemplate", (RenderFragment)(header => header.AddContent(329, "Preset Range")));
                    tabItems.AddAttribute(330, "ContentTemplate", (RenderFragment)BuildPresetRangeTab);
                    tabItems.CloseComponent();

                    tabItems.OpenComponent<TabItem>(347);
                    tabItems.AddAttribute(348, "HeaderTemplate", (RenderFragment)(header => header.AddContent(349, "Date Range")));
                    tabItems.AddAttribute(350, "ContentTemplate", (RenderFragment)BuildDateRangeTab);
                    tabItems.CloseComponent();
                }));
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a single dropdown of datePresets bound to selectedDatePreset. Its sequence numbers
        /// continue from the tab item's 330, so they do not overlap the frames built around it.
        /// </summary>
        private void BuildPresetRangeTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(331, "div");
            builder.AddAttribute(332, "class", "ae-grid");
            builder.AddAttribute(333, "style", "grid-template-columns:1fr;");
            builder.OpenElement(334, "div");
            builder.AddAttribute(335, "class", "ae-grid0");
            builder.AddAttribute(336, "style", "grid-row:1;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(337, "<div style=\"grid-column:1;align-self:center;\">Preset</div>");
            builder.OpenElement(338, "div");
            builder.AddAttribute(339, "style", "grid-column:2;align-self:center;");
            // With popupHeight given and no placeholder, AddStringDropDown uses 341 for
            // DataSource, 342 for PopupHeight and 344 to 346 for the binding, leaving 343 unused;
            // the second tab item then starts at 347.
            AddStringDropDown(builder, 340, datePresets, selectedDatePreset, v => selectedDatePreset = v, () => selectedDatePreset, popupHeight: "300px");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out three rows, Start, Duration and End, each with a checkbox on the left and its
        /// inputs on the right. The Start and End rows each offer three modes picked by radio
        /// buttons: a date picker, an "of" dropdown, or a free text value. All inputs render
        /// whatever the checkboxes say, since nothing here disables them.
        /// </summary>
        private void BuildDateRangeTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(351, "div");
            builder.AddAttribute(352, "class", "ae-grid");
            builder.AddAttribute(353, "style", "grid-template-columns:1fr;");
            builder.OpenElement(354, "div");
            builder.AddAttribute(355, "class", "ae-grid0");
            builder.AddAttribute(356, "style", "grid-row:1;grid-template-columns:auto auto 1fr; grid-template-rows:auto auto auto;");

            builder.OpenElement(357, "div");
            builder.AddAttribute(358, "style", "grid-row:1; grid-column:1;");
            // useStartDate, useDuration and useEndDate are independent booleans, so any
            // combination of the three rows can be switched on at once.
            AddCheckBox(builder, 359, "Start", useStartDate, v => useStartDate = v, () => useStartDate);
            builder.CloseElement();

            builder.OpenElement(365, "fieldset");
            builder.AddAttribute(366, "style", "grid-row:1; grid-column: 2 / span 2;background-color:whitesmoke;");
            builder.OpenElement(367, "div");
            builder.AddAttribute(368, "class", "ae-grid");
            builder.AddAttribute(369, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto auto;");
            builder.OpenElement(370, "div");
            builder.AddAttribute(371, "style", "grid-row:1; grid-column: 1; align-self:center;");
            // The three Start radios share the group name rbDateStart and the bound field
            // startDateMode. Each button writes its own value, the start mode the script is built
            // from (g[99], g[100] or g[101]), so startDateMode always holds one of those three.
            AddRadioButton(builder, 372, "Start on", "rbDateStart", aeCore.g[99], startDateMode, v => startDateMode = v, () => startDateMode);
            builder.CloseElement();
            builder.OpenElement(380, "div");
            builder.AddAttribute(381, "style", "grid-row:1; grid-column: 2/span 2;");
            // TValue is inferred from startDate's declared type, so the picker binds to that field
            // whatever date type it has, and it shows the format held in dateTimePickerFormat.
            AddDateTimePicker(builder, 382, startDate, v => startDate = v, () => startDate);
            builder.CloseElement();
            builder.OpenElement(388, "div");
            builder.AddAttribute(389, "style", "grid-row:2; grid-column: 1; align-self:center;");
            // Every radio in the group receives startDateMode as Checked and its own g[] entry as
            // Value; a radio shows as selected when the two match. For example, when startDateMode
            // equals g[100], only "Start of" is checked, and clicking "Value" writes g[101] into
            // startDateMode.
            AddRadioButton(builder, 390, "Start of", "rbDateStart", aeCore.g[100], startDateMode, v => startDateMode = v, () => startDateMode);
            builder.CloseElement();
            builder.OpenElement(398, "div");
            builder.AddAttribute(399, "style", "grid-row:2; grid-column: 2/span 2;");
            AddStringDropDown(builder, 400, startOfOptions, startOf, v => startOf = v, () => startOf);
            builder.CloseElement();
            builder.OpenElement(406, "div");
            builder.AddAttribute(407, "style", "grid-row:3; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 408, "Value", "rbDateStart", aeCore.g[101], startDateMode, v => startDateMode = v, () => startDateMode);
            builder.CloseElement();
            builder.OpenElement(416, "div");
            builder.AddAttribute(417, "style", "grid-row:3; grid-column: 2;");
            // The start value is kept as raw text in startValue, so whatever the user types is
            // stored unchanged.
            AddTextBox(builder, 418, startValue, v => startValue = v, () => startValue);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(423, "div");
            builder.AddAttribute(424, "style", "grid-row:2; grid-column:1;align-self:center;");
            AddCheckBox(builder, 425, "Duration", useDuration, v => useDuration = v, () => useDuration);
            builder.CloseElement();
            builder.OpenElement(431, "div");
            builder.AddAttribute(432, "style", "grid-row:2; grid-column: 2;");
            // The duration count is held as a string from a text box rather than a numeric input,
            // so any text can be typed into it.
            AddTextBox(builder, 433, durationCount, v => durationCount = v, () => durationCount);
            builder.CloseElement();
            builder.OpenElement(438, "div");
            builder.AddAttribute(439, "style", "grid-row:2; grid-column: 3;");
            // The unit dropdown lists durationUnits and binds durationUnit; it is called with
            // neither popupHeight nor placeholder.
            AddStringDropDown(builder, 440, durationUnits, durationUnit, v => durationUnit = v, () => durationUnit);
            builder.CloseElement();

            builder.OpenElement(446, "div");
            builder.AddAttribute(447, "style", "grid-row:3; grid-column:1;");
            // The End row repeats the Start row's layout with its own fields: useEndDate,
            // endDateMode, endDate, endOf and endValue.
            AddCheckBox(builder, 448, "End", useEndDate, v => useEndDate = v, () => useEndDate);
            builder.CloseElement();

            builder.OpenElement(454, "fieldset");
            builder.AddAttribute(455, "style", "grid-row:3; grid-column: 2 / span 2;background-color:whitesmoke;");
            builder.OpenElement(456, "div");
            builder.AddAttribute(457, "class", "ae-grid");
            builder.AddAttribute(458, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto auto;");
            builder.OpenElement(459, "div");
            builder.AddAttribute(460, "style", "grid-row:1; grid-column: 1; align-self:center;");
            // The End radios form their own group, rbDateEnd, with the end modes g[117], g[118]
            // and g[119] stored in endDateMode.
            AddRadioButton(builder, 461, "End on", "rbDateEnd", aeCore.g[117], endDateMode, v => endDateMode = v, () => endDateMode);
            builder.CloseElement();
            builder.OpenElement(469, "div");
            builder.AddAttribute(470, "style", "grid-row:1; grid-column: 2/span 2;");
            // endDate is bound through the same generic picker helper, so it shares
            // dateTimePickerFormat with the start picker.
            AddDateTimePicker(builder, 471, endDate, v => endDate = v, () => endDate);
            builder.CloseElement();
            builder.OpenElement(477, "div");
            builder.AddAttribute(478, "style", "grid-row:2; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 479, "End of", "rbDateEnd", aeCore.g[118], endDateMode, v => endDateMode = v, () => endDateMode);
            builder.CloseElement();
            builder.OpenElement(487, "div");
            builder.AddAttribute(488, "style", "grid-row:2; grid-column: 2/span 2;");
            AddStringDropDown(builder, 489, endOfOptions, endOf, v => endOf = v, () => endOf);
            builder.CloseElement();
            builder.OpenElement(495, "div");
            builder.AddAttribute(496, "style", "grid-row:3; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 497, "Value", "rbDateEnd", aeCore.g[119], endDateMode, v => endDateMode = v, () => endDateMode);
            builder.CloseElement();
            builder.OpenElement(505, "div");
            builder.AddAttribute(506, "style", "grid-row:3; grid-column: 2;");
            AddTextBox(builder, 507, endValue, v => endValue = v, () => endValue);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The radio values g[1025] (none), g[465] (previous period), g[466] (year over year) and
        /// g[1000] (custom) are the comparison modes the checks below and the script compare against.
        /// </summary>
        private void BuildDateComparisonSection(RenderTreeBuilder builder)
        {
            // The comparison radios always render, while the rows below them appear depending on
            // dateComparison. Because each radio's EventCallback targets this component, choosing
            // a mode re-renders the section straight away and shows or hides those rows.
            builder.OpenElement(516, "div");
            builder.AddAttribute(517, "class", "ae-grid0");
            builder.AddAttribute(518, "style", "grid-template-columns:auto auto auto 1fr;");

            builder.OpenElement(519, "div");
            builder.AddAttribute(520, "class", "ae-grid0");
            // An inner four-column grid spreads the four radios evenly across row 1, above the
            // conditional rows.
            builder.AddAttribute(521, "style", "grid-row:1;grid-column:1/span 4; grid-template-rows:auto;grid-template-columns:1fr 1fr 1fr 1fr;");
            builder.OpenElement(522, "div");
            builder.AddAttribute(523, "style", "grid-column:1;");
            AddRadioButton(builder, 524, "No Comparison", "dateComparison", aeCore.g[1025], dateComparison, v => dateComparison = v, () => dateComparison);
            builder.CloseElement();
            builder.OpenElement(532, "div");
            builder.AddAttribute(533, "style", "grid-column:2;");
            AddRadioButton(builder, 534, "Previous Period", "dateComparison", aeCore.g[465], dateComparison, v => dateComparison = v, () => dateComparison);
            builder.CloseElement();
            builder.OpenElement(542, "div");
            builder.AddAttribute(543, "style", "grid-column:3;");
            AddRadioButton(builder, 544, "Year Over Year", "dateComparison", aeCore.g[466], dateComparison, v => dateComparison = v, () => dateComparison);
            builder.CloseElement();
            builder.OpenElement(552, "div");
            builder.AddAttribute(553, "style", "grid-column:4;");
            AddRadioButton(builder, 554, "Custom", "dateComparison", aeCore.g[1000], dateComparison, v => dateComparison = v, () => dateComparison);
            builder.CloseElement();
            builder.CloseElement();

            // Every mode except the first radio's g[1025] shows the Add column row. So previous
            // period and year over year show only this row, while custom shows this row and the
            // two date fieldsets below it.
            if (dateComparison != aeCore.g[1025])
            {
                builder.AddMarkupContent(561, "<div style=\"grid-row:2; grid-column: 1; align-self:center;\">Add column</div>");
                builder.OpenElement(562, "div");
                builder.AddAttribute(563, "style", "grid-row:2; grid-column:2;");
                // showDifference and showPercentChanged are separate flags, so either extra
                // column, both or neither can be chosen.
                AddCheckBox(builder, 564, "Difference", showDifference, v => showDifference = v, () => showDifference);
                builder.CloseElement();
                builder.OpenElement(570, "div");
                builder.AddAttribute(571, "style", "grid-row:2; grid-column:3;");
                AddCheckBox(builder, 572, "% Changed", showPercentChanged, v => showPercentChanged = v, () => showPercentChanged);
                builder.CloseElement();
                // The hint gives the output convention: a change of 50% appears as 0.5, so a rise
                // from 200 to 300 reads 0.5 rather than 50.
                builder.AddMarkupContent(578, "<div class=\"ae-text-green\" style=\"grid-row:2;grid-column:4;align-self:center;\">% Changed: 50% = 0.5</div>");
            }

            // Custom compare start and end fields only appear in custom mode. Both groups use the
            // radio values g[272] (date) and g[83] (value), but in separate groups, rbCompareStart and
            // rbCompareEnd.
            if (dateComparison == aeCore.g[1000])
            {
                builder.OpenElement(579, "fieldset");
                builder.AddAttribute(580, "style", "grid-row:3;grid-column:1/span 4;background-color:whitesmoke;");
                builder.AddMarkupContent(581, "<legend>Compare Start Date</legend>");
                builder.OpenElement(582, "div");
                builder.AddAttribute(583, "class", "ae-grid");
                builder.AddAttribute(584, "style", "grid-template-columns:auto 1fr auto; grid-template-rows:auto auto;");
                builder.OpenElement(585, "div");
                builder.AddAttribute(586, "style", "grid-row:1; grid-column: 1; align-self:center;");
                AddRadioButton(builder, 587, "Start date", "rbCompareStart", aeCore.g[272], compareStartMode, v => compareStartMode = v, () => compareStartMode);
                builder.CloseElement();
                builder.OpenElement(595, "div");
                builder.AddAttribute(596, "style", "grid-row:1; grid-column: 2/span 2;");
                // The compare start picker binds compareStartDate; the compare end fieldset
                // mirrors it with compareEndDate, compareEndMode and compareEndValue.
                AddDateTimePicker(builder, 597, compareStartDate, v => compareStartDate = v, () => compareStartDate);
                builder.CloseElement();
                builder.OpenElement(603, "div");
                builder.AddAttribute(604, "style", "grid-row:2; grid-column: 1; align-self:center;");
                AddRadioButton(builder, 605, "Start value", "rbCompareStart", aeCore.g[83], compareStartMode, v => compareStartMode = v, () => compareStartMode);
                builder.CloseElement();
                builder.OpenElement(613, "div");
                builder.AddAttribute(614, "style", "grid-row:2; grid-column:2;");
                AddTextBox(builder, 615, compareStartValue, v => compareStartValue = v, () => compareStartValue);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The end fieldset sits in row 4, directly under the start fieldset in row 3, and
                // both span all four columns.
                builder.OpenElement(619, "fieldset");
                builder.AddAttribute(620, "style", "grid-row:4;grid-column:1/span 4;background-color:whitesmoke;");
                builder.AddMarkupContent(621, "<legend>Compare End Date</legend>");
                builder.OpenElement(622, "div");
                builder.AddAttribute(623, "class", "ae-grid");
                builder.AddAttribute(624, "style", "grid-template-columns:auto 1fr auto; grid-template-rows:auto auto;");
                builder.OpenElement(625, "div");
                builder.AddAttribute(626, "style", "grid-row:1; grid-column: 1; align-self:center;");
                AddRadioButton(builder, 627, "End date", "rbCompareEnd", aeCore.g[272], compareEndMode, v => compareEndMode = v, () => compareEndMode);
                builder.CloseElement();
                builder.OpenElement(635, "div");
                builder.AddAttribute(636, "style", "grid-row:1; grid-column: 2/span 2;");
                AddDateTimePicker(builder, 637, compareEndDate, v => compareEndDate = v, () => compareEndDate);
                builder.CloseElement();
                builder.OpenElement(643, "div");
                builder.AddAttribute(644, "style", "grid-row:2; grid-column: 1; align-self:center;");
                AddRadioButton(builder, 645, "End value", "rbCompareEnd", aeCore.g[83], compareEndMode, v => compareEndMode = v, () => compareEndMode);
                builder.CloseElement();
                builder.OpenElement(653, "div");
                builder.AddAttribute(654, "style", "grid-row:2; grid-column:2;");
                AddTextBox(builder, 655, compareEndValue, v => compareEndValue = v, () => compareEndValue);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the filter editor. A fieldset picks a field, a criterion and a value, and And or
        /// Or passes g[1186] or g[1187] to OnFiltersButton. Below come two reorderable lists of
        /// filter strings, dimension and metric, each with its own delete button, then a copy row
        /// and a raw expression box. All buttons share OnFiltersButton and are told apart by their
        /// g[] argument.
        /// </summary>
        private void BuildFiltersSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(664, "div");
            builder.AddAttribute(665, "class", "ae-grid");
            builder.AddAttribute(666, "style", "grid-template-columns:1fr auto auto; grid-template-rows:auto;");

            builder.OpenElement(667, "fieldset");
            builder.AddAttribute(668, "style", "grid-row:1;grid-column:1/span 3;background-color:whitesmoke;");
            builder.AddMarkupContent(669, "<legend><b>Add Filter</b></legend>");
            builder.OpenElement(670, "div");
            builder.AddAttribute(671, "class", "ae-grid");
            builder.AddAttribute(672, "style", "grid-template-columns:1fr; grid-template-rows:auto;");

            builder.OpenElement(673, "div");
            builder.AddAttribute(674, "class", "ae-grid0");
            builder.AddAttribute(675, "style", "grid-row:1;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(676, "<div style=\"grid-column:1;align-self:center;\">Filter</div>");
            builder.OpenElement(677, "div");
            builder.AddAttribute(678, "style", "grid-column:2;align-self:center;");
            // AddFieldDropDown spends twelve numbers, 679 to 690, three of them inside its
            // field-settings fragment, so the next row begins at 692.
            AddFieldDropDown(builder, 679, filterFields, selectedFilterField, v => selectedFilterField = v, () => selectedFilterField);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(692, "div");
            builder.AddAttribute(693, "class", "ae-grid0");
            builder.AddAttribute(694, "style", "grid-row:2;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(695, "<div style=\"grid-column:1;align-self:center;\">Criteria</div>");
            builder.OpenElement(696, "div");
            builder.AddAttribute(697, "style", "grid-column:2;align-self:center;");
            // Both optional arguments are given here, so AddStringDropDown uses every offset, 698
            // to 704; the next row starts at 706.
            AddStringDropDown(builder, 698, filterCriteria, selectedFilterCriterion, v => selectedFilterCriterion = v, () => selectedFilterCriterion, popupHeight: "300px", placeholder: "e.g. criteria");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(706, "div");
            builder.AddAttribute(707, "class", "ae-grid0");
            builder.AddAttribute(708, "style", "grid-row:3;grid-template-columns:auto 1fr auto auto;");
            builder.AddMarkupContent(709, "<div style=\"grid-column:1;align-self:center;\">Value</div>");
            builder.OpenElement(710, "div");
            builder.AddAttribute(711, "style", "grid-column:2;");
            // filterValue is plain text; the And and Or buttons next to it are the actions that
            // act on the current field, criterion and value.
            AddTextBox(builder, 712, filterValue, v => filterValue = v, () => filterValue);
            builder.CloseElement();
            AddTextButton(builder, 717, "btn btn-secondary ae-green", "grid-column:3;", "And", () => OnFiltersButton(aeCore.g[1186]));
            AddTextButton(builder, 723, "btn btn-secondary ae-green", "grid-column:4;", "Or", () => OnFiltersButton(aeCore.g[1187]));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(729, "<div style=\"grid-row:2;\"><b>Dimension Filters</b></div>");
            builder.AddMarkupContent(730, "<div style=\"grid-row:2;grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            AddIconButton(builder, 731, "grid-row:2; grid-column:3; align-self: center;", "ae-button-delete", "delete", () => OnFiltersButton(aeCore.g[1188]));

            builder.OpenElement(737, "div");
            builder.AddAttribute(738, "style", "grid-row:3;grid-column:1/span 3;");
            // The filter lists hold plain strings with no field settings, so each item's text is
            // also its value, and highlightedDimensionFilters holds the highlighted filter strings
            // themselves.
            builder.OpenComponent<SfListBox<string[], string>>(739);
            builder.AddComponentParameter(740, "DataSource", dimensionFilters);
            builder.AddComponentParameter(741, "Height", "200px");
            builder.AddComponentParameter(742, "AllowDragAndDrop", true);
            builder.AddComponentParameter(743, "Value", highlightedDimensionFilters);
            builder.AddComponentParameter(744, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedDimensionFilters = v));
            builder.AddComponentParameter(745, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedDimensionFilters));
            builder.AddAttribute(746, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxSelectionSettings>(747);
                content.AddComponentParameter(748, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            // dimensionFilterListBox, like metricFilterListBox below, is assigned after rendering
            // and is null before the first render completes.
            builder.AddComponentReferenceCapture(749, reference => dimensionFilterListBox = (SfListBox<string[], string>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(751, "<div style=\"grid-row:4;\"><b>Metric Filters</b></div>");
            builder.AddMarkupContent(752, "<div style=\"grid-row:4;grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            AddIconButton(builder, 753, "grid-row:4; grid-column:3; align-self: center;", "ae-button-delete", "delete", () => OnFiltersButton(aeCore.g[1189]));

            builder.OpenElement(759, "div");
            builder.AddAttribute(760, "style", "grid-row:5;grid-column:1/span 3;");
            builder.OpenComponent<SfListBox<string[], string>>(761);
            builder.AddComponentParameter(762, "DataSource", metricFilters);
            builder.AddComponentParameter(763, "Height", "200px");
            builder.AddComponentParameter(764, "AllowDragAndDrop", true);
            builder.AddComponentParameter(765, "Value", highlightedMetricFilters);
            builder.AddComponentParameter(766, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedMetricFilters = v));
            builder.AddComponentParameter(767, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedMetricFilters));
            builder.AddAttribute(768, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxSelectionSettings>(769);
                content.AddComponentParameter(770, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(771, reference => metricFilterListBox = (SfListBox<string[], string>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(773, "div");
            builder.AddAttribute(774, "class", "ae-grid0");
            builder.AddAttribute(775, "style", "grid-row:6;grid-column:1/span 3;grid-template-columns:auto 1fr auto; grid-template-rows:auto;");
            builder.AddMarkupContent(776, "<div class=\"ae-text-green\" style=\"grid-column:2;align-self:center;justify-self:end;\">copy above filter expression to the clipboard</div>");
            // The copy button sends g[1190] to OnFiltersButton; its hint sits to its left in
            // column 2 of the row grid.
            AddIconButton(builder, 777, "grid-column:3;", "ae-button-copy", "copy", () => OnFiltersButton(aeCore.g[1190]));
            builder.AddMarkupContent(783, "<div style=\"grid-row:2;grid-column:1;align-self:center;\">or value</div>");
            builder.OpenElement(784, "div");
            builder.AddAttribute(785, "style", "grid-row:2;grid-column: 2;");
            // filterRawValue is a separate free-text field for a filter expression typed by hand,
            // as the placeholder suggests; it is not tied to the two lists above.
            AddTextBox(builder, 786, filterRawValue, v => filterRawValue = v, () => filterRawValue, placeholder: "e.g. raw API filter expression");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the sort editor in the same shape as the filters section: a column dropdown plus
        /// a sort-type dropdown, with Ascending (g[1193]) and Descending (g[1196]) buttons. Then
        /// comes a reorderable list of sortRules with a delete button (g[1199]), and finally a
        /// Count fieldset holding the maximum row count.
        /// </summary>
        private void BuildSortSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(796, "div");
            builder.AddAttribute(797, "class", "ae-grid");
            builder.AddAttribute(798, "style", "grid-template-columns:1fr auto auto; grid-template-rows:auto;");

            builder.OpenElement(799, "fieldset");
            builder.AddAttribute(800, "style", "grid-row:1;grid-column:1/span 3;background-color:whitesmoke;");
            builder.AddMarkupContent(801, "<legend><b>Add Sort</b></legend>");
            builder.OpenElement(802, "div");
            builder.AddAttribute(803, "class", "ae-grid");
            builder.AddAttribute(804, "style", "grid-template-columns:1fr;");

            builder.OpenElement(805, "div");
            builder.AddAttribute(806, "class", "ae-grid0");
            builder.AddAttribute(807, "style", "grid-row:1;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(808, "<div style=\"grid-column:1;align-self:center;\">Column</div>");
            builder.OpenElement(809, "div");
            builder.AddAttribute(810, "style", "grid-column:2;");
            // Sort columns come from sortFields; the helper spends 811 to 822, so the next row
            // starts at 824.
            AddFieldDropDown(builder, 811, sortFields, selectedSortField, v => selectedSortField = v, () => selectedSortField);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(824, "div");
            builder.AddAttribute(825, "class", "ae-grid0");
            builder.AddAttribute(826, "style", "grid-row:2;grid-template-columns:auto 1fr auto auto;");
            builder.AddMarkupContent(827, "<div style=\"grid-column:1;align-self:center;\">Type</div>");
            builder.OpenElement(828, "div");
            builder.AddAttribute(829, "style", "grid-column:2;");
            AddStringDropDown(builder, 830, sortTypes, selectedSortType, v => selectedSortType = v, () => selectedSortType, popupHeight: "300px");
            builder.CloseElement();
            AddTextButton(builder, 837, "btn btn-secondary ae-green", "grid-column:3;", "Ascending", () => OnSortButton(aeCore.g[1193]));
            AddTextButton(builder, 843, "btn btn-secondary ae-green", "grid-column:4;", "Descending", () => OnSortButton(aeCore.g[1196]));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(849, "<div style=\"grid-row:2;\"><b>Sorting Rules</b></div>");
            builder.AddMarkupContent(850, "<div style=\"grid-row:2;grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            AddIconButton(builder, 851, "grid-row:2;grid-column:3; align-self: center;", "ae-button-delete", "delete", () => OnSortButton(aeCore.g[1199]));

            builder.OpenElement(857, "div");
            builder.AddAttribute(858, "style", "grid-row:3;grid-column:1/span 3;");
            // The sort rules list is shorter than the others, 150px, and holds plain strings;
            // highlightedSortRules receives the highlighted rule texts, and sortRuleListBox
            // receives the component instance after rendering.
            builder.OpenComponent<SfListBox<string[], string>>(859);
            builder.AddComponentParameter(860, "DataSource", sortRules);
            builder.AddComponentParameter(861, "Height", "150px");
            builder.AddComponentParameter(862, "AllowDragAndDrop", true);
            builder.AddComponentParameter(863, "Value", highlightedSortRules);
            builder.AddComponentParameter(864, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedSortRules = v));
            builder.AddComponentParameter(865, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedSortRules));
            builder.AddAttribute(866, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxSelectionSettings>(867);
                content.AddComponentParameter(868, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(869, reference => sortRuleListBox = (SfListBox<string[], string>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(871, "fieldset");
            builder.AddAttribute(872, "style", "grid-row:4;grid-column:1/span 3;background-color:whitesmoke;");
            builder.AddMarkupContent(873, "<legend><b>Count</b></legend>");
            builder.OpenElement(874, "div");
            builder.AddAttribute(875, "class", "ae-grid");
            builder.AddAttribute(876, "style", "grid-template-columns:auto 1fr auto;");
            builder.AddMarkupContent(877, "<div style=\"grid-row:1; grid-column:1; align-self: center;\">Maximum Number Of Rows</div>");
            builder.OpenElement(878, "div");
            builder.AddAttribute(879, "style", "grid-row:1; grid-column:2;");
            // maxRows is a string bound to a text box; by the hint beside it, 0 means no limit.
            AddTextBox(builder, 880, maxRows, v => maxRows = v, () => maxRows);
            builder.CloseElement();
            builder.AddMarkupContent(885, "<div style=\"grid-row:1; grid-column:3; align-self: center;\" class=\"ae-green-text\">0 for no limit</div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Lays out the output options as label and radio rows: date output format, time metric
        /// unit, the split-by dropdown for running several shorter queries, and annotation
        /// handling. Each radio group writes its g[] value into its own field, and the green hints
        /// beside each group explain the choice.
        /// </summary>
        private void BuildOptionsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(891, "div");
            builder.AddAttribute(892, "class", "ae-grid0");
            builder.AddAttribute(893, "style", "grid-template-columns:auto auto auto 1fr;");

            builder.AddMarkupContent(894, "<div style=\"grid-row:1;grid-column:1;\"><b>Dates</b></div>");
            builder.OpenElement(895, "div");
            builder.AddAttribute(896, "style", "grid-row:1;grid-column:2;");
            // Two radios bound to dateOutputFormat: g[1039] (Excel date) or g[1003] (string). The string form looks
            // like 20140728, a yyyyMMdd layout.
            AddRadioButton(builder, 897, "Excel Date", "dateOutputFormat", aeCore.g[1039], dateOutputFormat, v => dateOutputFormat = v, () => dateOutputFormat);
            builder.CloseElement();
            builder.OpenElement(905, "div");
            builder.AddAttribute(906, "style", "grid-row:1;grid-column:3;");
            AddRadioButton(builder, 907, "String/Number", "dateOutputFormat", aeCore.g[1003], dateOutputFormat, v => dateOutputFormat = v, () => dateOutputFormat);
            builder.CloseElement();
            builder.AddMarkupContent(915, "<div style=\"grid-row:2;grid-column:2/span 3;\" class=\"ae-text-green\">Dates as an Excel date or as a string of format 20140728.</div>");

            builder.AddMarkupContent(916, "<div style=\"grid-row:3;grid-column:1;\"><b>Time Metrics</b></div>");
            builder.OpenElement(917, "div");
            builder.AddAttribute(918, "style", "grid-row:3;grid-column:2;");
            // Seconds (g[1041]) keeps values such as session duration as returned. Days (g[126]) is for
            // formatting as time of day, where one day is 1.0, so 90 seconds becomes 90/86400 ≈
            // 0.00104.
            AddRadioButton(builder, 919, "Seconds", "timeMetricUnit", aeCore.g[1041], timeMetricUnit, v => timeMetricUnit = v, () => timeMetricUnit);
            builder.CloseElement();
            builder.OpenElement(927, "div");
            builder.AddAttribute(928, "style", "grid-row:3;grid-column:3;");
            AddRadioButton(builder, 929, "Days", "timeMetricUnit", aeCore.g[126], timeMetricUnit, v => timeMetricUnit = v, () => timeMetricUnit);
            builder.CloseElement();
            builder.AddMarkupContent(937, "<div style=\"grid-row:4;grid-column:2/span 3;\" class=\"ae-text-green\">Metrics like Session Duration are provided in Seconds, but select Days if you want to format as Time.</div>");

            builder.AddMarkupContent(938, "<div style=\"grid-row:5;grid-column:1/span 4;\"><b>Minimize Sampling</b> - make multiple queries with shorter time periods (quota-limited)</div>");
            builder.OpenElement(939, "div");
            builder.AddAttribute(940, "class", "ae-grid0");
            builder.AddAttribute(941, "style", "grid-row:6;grid-column:2/span 3;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(942, "<div style=\"grid-column:1;align-self:center;\">Split By</div>");
            builder.OpenElement(943, "div");
            builder.AddAttribute(944, "style", "grid-column:2;");
            // Split By uses Item objects with Key as the stored value and Value as the text, like
            // the GA account lists, but it has no filtering and no select handler; splitBy is
            // updated only through the ValueChanged setter.
            builder.OpenComponent<SfDropDownList<string, Item>>(945);
            builder.AddComponentParameter(946, "DataSource", splitByOptions);
            builder.AddComponentParameter(947, "Value", splitBy);
            builder.AddComponentParameter(948, "ValueChanged", EventCallback.Factory.Create<string>(this, v => splitBy = v));
            builder.AddComponentParameter(949, "ValueExpression", (Expression<Func<string>>)(() => splitBy));
            builder.AddAttribute(950, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(951);
                content.AddComponentParameter(952, "Text", "Value");
                content.AddComponentParameter(953, "Value", "Key");
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // This hint is a child of the nested Split By grid, so its grid-row:2 and
            // grid-column:2 place it under the dropdown rather than in the outer grid.
            builder.AddMarkupContent(955, "<div style=\"grid-row:2;grid-column:2;color:forestgreen;\">Check Status log after query for remaining API quota and sampling level</div>");
            builder.CloseElement();

            builder.AddMarkupContent(957, "<div style=\"grid-row:7;grid-column:1;\"><b>Annotations</b></div>");
            builder.OpenElement(958, "div");
            builder.AddAttribute(959, "style", "grid-row:7;grid-column:2;");
            // annotationsMode takes g[1043] to include system-generated annotations or g[1004] to
            // exclude them.
            AddRadioButton(builder, 960, "Include System Generated", "annotationsMode", aeCore.g[1043], annotationsMode, v => annotationsMode = v, () => annotationsMode);
            builder.CloseElement();
            builder.OpenElement(968, "div");
            builder.AddAttribute(969, "style", "grid-row:7;grid-column:3;");
            AddRadioButton(builder, 970, "Exclude", "annotationsMode", aeCore.g[1004], annotationsMode, v => annotationsMode = v, () => annotationsMode);
            builder.CloseElement();
            builder.AddMarkupContent(978, "<div style=\"grid-row:8;grid-column:2/span 3;\" class=\"ae-text-green\">Some annotations are automatically generated by Google Analytics</div>");

            builder.CloseElement();
        }

        /// <summary>
        /// Edits the list of dynamic calculated metrics. A name box and a formula box feed the Add
        /// button (g[1144]), a lookup dropdown helps find API field names, and a multi-select list
        /// of calculatedMetrics sits under a delete button (g[1145]). Unlike the field and filter
        /// lists, this list has no drag and drop and no captured reference.
        /// </summary>
        private void BuildCalculatedMetricsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(984, "div");
            builder.AddAttribute(985, "class", "ae-grid");
            builder.AddAttribute(986, "style", "grid-template-columns:1fr auto auto; grid-template-rows:auto auto auto auto 1fr;");

            builder.OpenElement(987, "fieldset");
            builder.AddAttribute(988, "style", "grid-row:1;grid-column:1/span 3;background-color:whitesmoke;");
            builder.AddMarkupContent(989, "<legend><b>Add Dynamic Calculated Metric</b></legend>");
            builder.OpenElement(990, "div");
            builder.AddAttribute(991, "class", "ae-grid0");
            builder.AddAttribute(992, "style", "grid-row:1;grid-template-columns:auto 1fr auto;");
            builder.AddMarkupContent(993, "<div style=\"grid-column:1;align-self: center;\"><b>Metric Name *</b></div>");
            builder.OpenElement(994, "div");
            builder.AddAttribute(995, "style", "grid-column:2;");
            // calculatedMetricName and calculatedMetricFormula are separate string fields; the
            // hint above the formula box sets its expected shape: API field names joined by * / +
            // - and parentheses, with digits and no spaces.
            AddTextBox(builder, 996, calculatedMetricName, v => calculatedMetricName = v, () => calculatedMetricName);
            builder.CloseElement();

            builder.AddMarkupContent(1001, "<div style=\"grid-row:2;grid-column:1;\"><b>Metric Formula *</b></div>");
            builder.AddMarkupContent(1002, "<div class=\"ae-text-green\" style=\"grid-row:2;grid-column:2;\">apiFieldNames with * / + - ( ) or 0-9 (no spaces)</div>");
            builder.OpenElement(1003, "div");
            builder.AddAttribute(1004, "style", "grid-row:3;grid-column:1/span 2;");
            AddTextBox(builder, 1005, calculatedMetricFormula, v => calculatedMetricFormula = v, () => calculatedMetricFormula);
            builder.CloseElement();
            // The Add button spans rows only in column 3 of row 3, beside the formula box, which
            // spans columns 1 and 2.
            AddTextButton(builder, 1010, "btn btn-success", "grid-row:3;grid-column:3;", "Add", () => OnCalculatedMetricsButton(aeCore.g[1144]));

            builder.OpenElement(1016, "div");
            builder.AddAttribute(1017, "class", "ae-grid0");
            builder.AddAttribute(1018, "style", "grid-row:4;grid-column:1/span 2;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(1019, "<div class=\"ae-text-green\" style=\"grid-column:1;align-self:center;\">Lookup apiFieldNames</div>");
            builder.OpenElement(1020, "div");
            builder.AddAttribute(1021, "style", "grid-column:2;");
            // The lookup lists metricChoices so the user can find API field names for the formula.
            // Its value goes to lookupFieldName, which appends it to the formula text.
            AddFieldDropDown(builder, 1022, metricChoices, lookupFieldName, v => lookupFieldName = v, () => lookupFieldName);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(1035, "<div style=\"grid-row:2;\"><b>Saved Dynamic Calculated Metrics</b></div>");
            AddIconButton(builder, 1036, "grid-row:2;grid-column:3; align-self: center;", "ae-button-delete", "delete", () => OnCalculatedMetricsButton(aeCore.g[1145]));

            builder.OpenElement(1042, "div");
            builder.AddAttribute(1043, "style", "grid-row:3;grid-column:1/span 3;");
            // highlightedCalculatedMetrics receives the highlighted metric strings; these strings
            // are the items themselves, since no field settings are given.
            builder.OpenComponent<SfListBox<string[], string>>(1044);
            builder.AddComponentParameter(1045, "DataSource", calculatedMetrics);
            builder.AddComponentParameter(1046, "Height", "300px");
            builder.AddComponentParameter(1047, "Value", highlightedCalculatedMetrics);
            builder.AddComponentParameter(1048, "ValueChanged", EventCallback.Factory.Create<string[]>(this, v => highlightedCalculatedMetrics = v));
            builder.AddComponentParameter(1049, "ValueExpression", (Expression<Func<string[]>>)(() => highlightedCalculatedMetrics));
            builder.AddAttribute(1050, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ListBoxSelectionSettings>(1051);
                content.AddComponentParameter(1052, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the footer bar: Help and the notes box always appear, and OK and Cancel appear
        /// only outside the login flow. The three buttons call OnFooterButton with plain strings
        /// instead of g[] entries.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(1054, "div");
            builder.AddAttribute(1055, "class", "aewiz-footer");
            // Passing null as style makes AddTextButton skip its style attribute, so the footer's
            // CSS alone places the button.
            AddTextButton(builder, 1056, "btn btn-secondary", null, "Help", () => OnFooterButton("Help"));
            // The notes box passes only a placeholder, so AddTextBox uses 1062 for Placeholder and
            // 1063 to 1065 for the binding; the required-field note follows at 1067.
            AddTextBox(builder, 1061, notes, v => notes = v, () => notes, placeholder: "notes");
            builder.AddMarkupContent(1067, "<div style>* required</div>");
            // Hiding OK and Cancel while isLoggingIn is true means the query cannot be confirmed
            // or dismissed from the footer during login; the login panel's own Cancel Login button
            // is the exit then.
            if (!isLoggingIn)
            {
                AddTextButton(builder, 1068, "btn btn-success", null, "OK", () => OnFooterButton("OK"));
                AddTextButton(builder, 1073, "btn btn-secondary", null, "Cancel", () => OnFooterButton("Cancel"));
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one AccordionItem with a text header and the given content fragment. expanded
        /// shifts every later number up by one, so an expanded item uses sequence to sequence+4 and
        /// a plain one uses sequence to sequence+3. Callers space their bases to leave room for the
        /// next section's numbers.
        /// </summary>
        private static void AddAccordionItem(RenderTreeBuilder builder, int sequence, string header, RenderFragment content, bool expanded = false)
        {
            builder.OpenComponent<AccordionItem>(sequence);
            if (expanded)
            {
                // Expanded is set only when asked for, leaving the accordion's default, collapsed,
                // otherwise; the sequence++ that follows keeps the later numbers above the one
                // Expanded used.
                builder.AddComponentParameter(sequence + 1, "Expanded", true);
                sequence++;
            }
            // The header fragment runs later, when the accordion renders its header, so the number
            // it needs is fixed in a local first; for base 66 with expanded it is 69.
            int headerSequence = sequence + 2;
            builder.AddAttribute(sequence + 1, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(headerSequence, header)));
            // content is passed as it is, so the section method runs with the accordion item's
            // builder and its own hard-coded numbers.
            builder.AddAttribute(sequence + 3, "ContentTemplate", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a bare button whose look comes entirely from cssClass, with title as its only
        /// text, shown as a tooltip. It uses five numbers, sequence to sequence+4. The click
        /// callback ignores the mouse arguments, awaits onClick's task, and then re-renders this
        /// component.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, string style, string cssClass, string title, Func<Task> onClick)
        {
            builder.OpenElement(sequence, "button");
            builder.AddAttribute(sequence + 1, "style", style);
            builder.AddAttribute(sequence + 2, "class", cssClass);
            builder.AddAttribute(sequence + 3, "title", title);
            builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a button with visible text. Offset 2 is reserved for style even when style is null
        /// and no attribute is written, so onclick stays at sequence+3 and the text at sequence+4
        /// in both cases; five numbers are always taken.
        /// </summary>
        private void AddTextButton(RenderTreeBuilder builder, int sequence, string cssClass, string style, string text, Func<Task> onClick)
        {
            builder.OpenElement(sequence, "button");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(sequence + 2, "style", style);
            }
            builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(sequence + 4, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Emits an SfTextBox bound to a string field. The optional Enabled and Placeholder
        /// parameters take the next numbers only when given, which pushes Value, ValueChanged and
        /// ValueExpression up by one for each. Each call site here passes the same optional
        /// arguments on every render, so its numbers stay the same from render to render. For
        /// example, base 418 with neither option uses 419 to 421.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool? enabled = null, string placeholder = null)
        {
            builder.OpenComponent<SfTextBox>(sequence);
            if (enabled.HasValue)
            {
                // enabled is nullable so that leaving it out omits the parameter and keeps the
                // component's default, instead of forcing a value; the login panel passes its
                // flags through here.
                builder.AddComponentParameter(++sequence, "Enabled", enabled.Value);
            }
            if (placeholder != null)
            {
                builder.AddComponentParameter(++sequence, "Placeholder", placeholder);
            }
            builder.AddComponentParameter(sequence + 1, "Value", value);
            builder.AddComponentParameter(sequence + 2, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(sequence + 3, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a string dropdown with fixed offsets: DataSource at +1, optional PopupHeight at +2
        /// and Placeholder at +3, and the binding at +4 to +6. Unlike AddTextBox, the offsets do
        /// not shift, so an omitted option leaves its number unused and the call always spans
        /// sequence to sequence+6.
        /// </summary>
        private void AddStringDropDown(RenderTreeBuilder builder, int sequence, IEnumerable<string> dataSource, string value, Action<string> setValue, Expression<Func<string>> valueExpression, string popupHeight = null, string placeholder = null)
        {
            builder.OpenComponent<SfDropDownList<string, string>>(sequence);
            builder.AddComponentParameter(sequence + 1, "DataSource", dataSource);
            if (popupHeight != null)
            {
                builder.AddComponentParameter(sequence + 2, "PopupHeight", popupHeight);
            }
            if (placeholder != null)
            {
                builder.AddComponentParameter(sequence + 3, "Placeholder", placeholder);
            }
            builder.AddComponentParameter(sequence + 4, "Value", value);
            builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(sequence + 6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a filterable dropdown of field items that shows Name and stores Id, with
        /// PopupHeight and filtering fixed. It spans sequence to sequence+11: +1 to +8 on the
        /// component, and +9 to +11 inside the ChildContent fragment for the field settings. For
        /// base 811 the settings use 820 to 822.
        /// </summary>
        private void AddFieldDropDown(RenderTreeBuilder builder, int sequence, IEnumerable<FieldItem> dataSource, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<SfDropDownList<string, FieldItem>>(sequence);
            builder.AddComponentParameter(sequence + 1, "DataSource", dataSource);
            builder.AddComponentParameter(sequence + 2, "PopupHeight", "300px");
            builder.AddComponentParameter(sequence + 3, "AllowFiltering", true);
            builder.AddComponentParameter(sequence + 4, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(sequence + 5, "Value", value);
            builder.AddComponentParameter(sequence + 6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(sequence + 7, "ValueExpression", valueExpression);
            // The settings fragment runs when the dropdown renders its child content, after this
            // method has returned, so its base number is computed into a local first for the
            // lambda to capture.
            int settingsSequence = sequence + 9;
            builder.AddAttribute(sequence + 8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(settingsSequence);
                content.AddComponentParameter(settingsSequence + 1, "Text", "Name");
                content.AddComponentParameter(settingsSequence + 2, "Value", "Id");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a date-time picker for any value type; TValue is inferred from the bound field,
        /// and the format comes from the shared dateTimePickerFormat field, so every picker in the
        /// wizard displays dates the same way. It uses sequence to sequence+4.
        /// </summary>
        private void AddDateTimePicker<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<SfDateTimePicker<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Format", dateTimePickerFormat);
            builder.AddComponentParameter(sequence + 2, "Value", value);
            builder.AddComponentParameter(sequence + 3, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(sequence + 4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a boolean checkbox bound through Checked, CheckedChanged and CheckedExpression,
        /// which are the checkbox's names for the value binding; it uses sequence to sequence+4.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenComponent<SfCheckBox<bool>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Checked", value);
            builder.AddComponentParameter(sequence + 3, "CheckedChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddComponentParameter(sequence + 4, "CheckedExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one radio of a group. name groups the radios in the browser, value is what this
        /// radio writes into the bound field when chosen, and selected is the field's current
        /// value, passed to every radio of the group as Checked. A radio appears checked when
        /// selected equals its value. It uses sequence to sequence+6, so callers space radios eight
        /// apart.
        /// </summary>
        private void AddRadioButton(RenderTreeBuilder builder, int sequence, string label, string name, string value, string selected, Action<string> setSelected, Expression<Func<string>> selectedExpression)
        {
            builder.OpenComponent<SfRadioButton<string>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Name", name);
            builder.AddComponentParameter(sequence + 3, "Value", value);
            builder.AddComponentParameter(sequence + 4, "Checked", selected);
            builder.AddComponentParameter(sequence + 5, "CheckedChanged", EventCallback.Factory.Create<string>(this, setSelected));
            builder.AddComponentParameter(sequence + 6, "CheckedExpression", selectedExpression);
            builder.CloseComponent();
        }
    }
}
