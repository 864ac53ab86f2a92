/*
 * Builds, in code, the view for one checklist entry on the shift details page. The view is a grid
 * with a title and start time, a "created by" line, a status row with action buttons, and a
 * separator. Every value comes from a binding path on the item, so nothing is filled in until the
 * returned grid gets a binding context. Edit and delete go through the page's click handlers. The
 * report buttons bind their commands to the binding context of the page element named
 * slChecklistItems. Styles and converters are looked up in the page's resources first, then the
 * application's.
 */
namespace DorraNor.Pages.Shift
{
    using System;
    using Xamarin.Forms;

    public partial class ShiftDetails : ContentPage
    {
        private sealed partial class ChecklistItemTemplate
        {
            /// <summary>
            /// The owning page. It supplies the resources, the named element and the click handlers
            /// that every view built here uses.
            /// </summary>
            private readonly ShiftDetails root;

            public ChecklistItemTemplate(ShiftDetails root)
            {
                this.root = root;
            }

            /// <summary>
            /// Each call builds and returns a new, separate tree, so repeated calls never share
            /// child views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // There are four rows: title and time, creator, status and buttons, and a fixed
                // row 2 units high for the separator. Column 1 is fixed at 80 for the start time,
                // and column 0 takes the remaining width.
                var grid = new Grid
                {
                    RowSpacing = 1,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 2 },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 80 },
                    },
                };

                var titleLabel = new Label
                {
                    Style = (Style)FindResource("dt"),
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // The column is left at its default of 0, so only the row is set here.
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, "ChecklistTemplateTitle");
                grid.Children.Add(titleLabel);

                var startTimeLabel = new Label
                {
                    Style = (Style)FindResource("dt"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                Grid.SetRow(startTimeLabel, 0);
                Grid.SetColumn(startTimeLabel, 1);
                // The raw StartTime is passed through the DisplayTimeTextConverter resource before
                // it is shown.
                startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime", converter: (IValueConverter)FindResource("DisplayTimeTextConverter")));
                grid.Children.Add(startTimeLabel);

                var createdByLabel = new Label
                {
                    Style = (Style)FindResource("dt"),
                    FontAttributes = FontAttributes.Italic,
                };
                Grid.SetRow(createdByLabel, 1);
                Grid.SetColumnSpan(createdByLabel, 2);
                // A CreatedByEmployeeName of X displays as "(created by: X)". Visibility is
                // CreatedByMe passed through the NegateBooleanConverter resource.
                createdByLabel.SetBinding(Label.TextProperty, new Binding("CreatedByEmployeeName", stringFormat: "(created by: {0})"));
                createdByLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CreatedByMe", converter: (IValueConverter)FindResource("NegateBooleanConverter")));
                grid.Children.Add(createdByLabel);

                // This nested grid spans both outer columns. Its 120-wide first column holds the
                // Submitted label, and the star column holds the right-aligned buttons.
                var statusGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 120 },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                };
                Grid.SetRow(statusGrid, 2);
                Grid.SetColumnSpan(statusGrid, 2);

                var submittedLabel = new Label
                {
                    Text = "Submitted",
                    Style = (Style)FindResource("dt"),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Green,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                Grid.SetColumn(submittedLabel, 0);
                // The text and colour are fixed. Only visibility follows the item's Submitted
                // value.
                submittedLabel.SetBinding(VisualElement.IsVisibleProperty, "Submitted");
                statusGrid.Children.Add(submittedLabel);

                var buttons = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                };
                Grid.SetColumn(buttons, 1);

                // Resolved once per call. It is used as a binding source so the report commands
                // come from that element's BindingContext and not from the item.
                var checklistItemsLayout = root.FindByName<object>("slChecklistItems");

                var editButton = CreateIconButton("\uDB80\uDFEB");
                editButton.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
                // No Command is set on edit and delete. The item's ChecklistId travels in
                // CommandParameter, where the page handler can read it from the sending button.
                editButton.Clicked += root.EditChecklistItem_Clicked;
                editButton.SetBinding(Button.CommandParameterProperty, "ChecklistId");
                buttons.Children.Add(editButton);

                var deleteButton = CreateIconButton("\uDB80\uDDB4");
                deleteButton.SetBinding(VisualElement.IsVisibleProperty, "CanDelete");
                deleteButton.Clicked += root.DeleteChecklistItem_Clicked;
                deleteButton.SetBinding(Button.CommandParameterProperty, "ChecklistId");
                buttons.Children.Add(deleteButton);

                var loadMissingReportButton = CreateIconButton("\uDB84\uDF77");
                loadMissingReportButton.SetBinding(VisualElement.IsVisibleProperty, "CanLoadMissingChecklistReport");
                loadMissingReportButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ChecklistDetailsCommand", source: checklistItemsLayout));
                // The parameter is the fixed string "Checklists", not the item's id.
                loadMissingReportButton.CommandParameter = "Checklists";
                loadMissingReportButton.TextColor = Color.Red;
                buttons.Children.Add(loadMissingReportButton);

                // The view and open-in-app buttons share the CanDownloadChecklistReport
                // visibility. They differ only in which command they bind.
                var viewReportButton = CreateIconButton("\uDB83\uDDCB");
                viewReportButton.SetBinding(VisualElement.IsVisibleProperty, "CanDownloadChecklistReport");
                viewReportButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewChecklistReportCommand", source: checklistItemsLayout));
                viewReportButton.SetBinding(Button.CommandParameterProperty, "ChecklistId");
                buttons.Children.Add(viewReportButton);

                var openReportInAppButton = CreateIconButton("\uDB80\uDFCB");
                openReportInAppButton.SetBinding(VisualElement.IsVisibleProperty, "CanDownloadChecklistReport");
                openReportInAppButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OpenChecklistReportInAppCommand", source: checklistItemsLayout));
                openReportInAppButton.SetBinding(Button.CommandParameterProperty, "ChecklistId");
                buttons.Children.Add(openReportInAppButton);

                // The button stack goes into column 1 of the status grid, and the status grid
                // fills row 2 of the outer grid.
                statusGrid.Children.Add(buttons);
                grid.Children.Add(statusGrid);

                var separator = new BoxView
                {
                    Style = (Style)FindResource("separator"),
                };
                // Row 3 is the fixed 2-unit row. Spanning both columns makes the separator run the
                // full width.
                Grid.SetRow(separator, 3);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return grid;
            }

            /// <summary>
            /// All icon buttons share the btn-icon-default style and the MIF font family. The icon
            /// string is set as the button text.
            /// </summary>
            private Button CreateIconButton(string icon)
            {
                return new Button
                {
                    Style = (Style)FindResource("btn-icon-default"),
                    FontFamily = "MIF",
                    Text = icon,
                };
            }

            private object FindResource(string key)
            {
                // Page resources take precedence. The null check covers a page without a resource
                // dictionary, and TryGetValue lets keys that exist only at application level fall
                // through.
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
