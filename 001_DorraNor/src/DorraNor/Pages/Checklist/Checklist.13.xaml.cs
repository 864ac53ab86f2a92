using SignaturePad.Forms;
using DorraNor.Behaviors;
using DorraNor.Controls;
using DorraNor.ViewModels.Checklist;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        ChecklistViewModel _vm;

        public Checklist()
        {
            InitializeComponent();
            // The query-property setters below write straight into this view model, so it must be
            // taken from the page resources right after InitializeComponent. Shell applies the
            // query values only once the page has been constructed.
            _vm = Resources["vm"] as ChecklistViewModel;
            this.Appearing += OnAppearing;
        }
        public string ChecklistId
        {
            set
            {
                _vm.ChecklistId = value;
            }
        }

        public string SupervisorTeamLeaderEdit
        {
            set
            {
                // Only the exact string "1" turns supervisor/team-leader editing on. Null, an
                // empty string, "true" or any other value turns it off.
                _vm.SupervisorTeamLeaderEdit = value == "1";
            }
        }

        void OnAppearing(object sender, System.EventArgs e)
        {
            // This runs on every Appearing, not just the first, so the checklist is reloaded each
            // time the user comes back to this page.
            _vm.LoadChecklistCommand.Execute(null);

        }

        private sealed class SignatureAnswerTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };
                // The whole answer, including the header and footer, is hidden when the item's
                // IsVisible is false.
                layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var header = new ChecklistAnswerHeader();
                // The header and footer share the answer item as their binding context, so they
                // resolve paths against the same object as the rest of this template.
                header.SetBinding(BindableObject.BindingContextProperty, ".");
                layout.Children.Add(header);

                var signatoryEntry = new Entry
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Placeholder = "Signatory Name"
                };
                signatoryEntry.SetBinding(Entry.TextProperty, "SignatoryName");
                signatoryEntry.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
                // "Disabled" is the state name the visual state manager applies when IsEnabled is
                // false. When CanEdit is false, the name entry therefore takes the secondary
                // background color.
                var disabledState = new VisualState { Name = "Disabled" };
                disabledState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("colorSecondary")
                });
                var stateGroup = new VisualStateGroup();
                stateGroup.States.Add(disabledState);
                VisualStateManager.GetVisualStateGroups(signatoryEntry).Add(stateGroup);
                layout.Children.Add(signatoryEntry);

                var signaturePad = new SignaturePadView
                {
                    SignatureLineColor = Color.Black,
                    BackgroundColor = Color.White,
                    StrokeColor = Color.Black,
                    StrokeWidth = 3f,
                    PromptText = "",
                    CaptionText = "",
                    ClearText = "Clear",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = 150d
                };
                signaturePad.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureEnabled");
                signaturePad.SetBinding(VisualElement.IsEnabledProperty, "IsSignatureEnabled");
                var strokeCompletedBehavior = new EventToCommandBehavior();
                strokeCompletedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "StrokeCompleted");
                // The pad raises StrokeCompleted and Cleared as two separate events. Both are
                // routed to the same command, so the view model sees clearing the pad as a
                // signature change too.
                strokeCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SignatureChangedCommand");
                signaturePad.Behaviors.Add(strokeCompletedBehavior);
                var clearedBehavior = new EventToCommandBehavior();
                clearedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Cleared");
                clearedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SignatureChangedCommand");
                signaturePad.Behaviors.Add(clearedBehavior);
                signaturePad.Behaviors.Add(new BindSignaturePadBehavior());
                layout.Children.Add(signaturePad);

                var signatureImage = new Image
                {
                    HeightRequest = 150d,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                signatureImage.SetBinding(Image.SourceProperty, "Signature.Value",
                    converter: FindResource("ByteArrayToImageConverter") as IValueConverter);
                // The image is bound to the negation of the flag that shows the pad. That means
                // exactly one of them is visible: the live pad while signing is enabled, and the
                // saved signature image otherwise.
                signatureImage.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureEnabled",
                    converter: FindResource("NegateBooleanConverter") as IValueConverter);
                layout.Children.Add(signatureImage);

                var errorLabel = new Label();
                errorLabel.SetBinding(Label.TextProperty, "Signature.Errors",
                    converter: FindResource("FirstValidationErrorConverter") as IValueConverter);
                // The label shows only the first validation error and is hidden when the answer's
                // signature has no errors.
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, "Signature.Errors",
                    converter: FindResource("ValidationErrorVisibilityConverter") as IValueConverter);
                errorLabel.Style = FindResource("error") as Style;
                layout.Children.Add(errorLabel);

                var actionsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                var editImage = new Image { HorizontalOptions = LayoutOptions.StartAndExpand };
                // The edit button appears only when the checklist grants edit rights. The entry
                // uses the same CanEdit flag for IsEnabled.
                editImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
                editImage.Source = new FontImageSource
                {
                    FontFamily = "MIF",
                    Glyph = "\uDB80\uDFEB",
                    Color = Color.Black,
                    Size = 45d
                };
                var editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, "EditSignatureCommand");
                editImage.GestureRecognizers.Add(editTap);
                // While signing is enabled, this trigger replaces the default edit glyph set above
                // with a different glyph. The same tap command stays bound in both states.
                var signatureEnabledTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsSignatureEnabled"),
                    Value = "True"
                };
                signatureEnabledTrigger.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = new FontImageSource
                    {
                        FontFamily = "MIF",
                        Glyph = "\uDB80\uDD93",
                        Color = Color.Black,
                        Size = 45d
                    }
                });
                editImage.Triggers.Add(signatureEnabledTrigger);
                actionsLayout.Children.Add(editImage);

                var footer = new ChecklistAnswerFooter { HorizontalOptions = LayoutOptions.StartAndExpand };
                footer.SetBinding(BindableObject.BindingContextProperty, ".");
                actionsLayout.Children.Add(footer);

                layout.Children.Add(actionsLayout);
                return layout;
            }

            static object FindResource(string key)
            {
                // This returns null when the application has no resource with the key. The "as"
                // casts at the call sites then pass a null converter or style, so that binding
                // runs unconverted instead of throwing.
                return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
            }
        }
    }
}
