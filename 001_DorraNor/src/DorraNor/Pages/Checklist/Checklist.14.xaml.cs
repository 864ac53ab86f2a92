using System;
using DorraNor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorraNor.Pages.Checklist
{
    public partial class Checklist : ContentPage
    {
        #region methods

        #region data templates

        private DataTemplate CreateDrawingAnswerTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout layout = CreateAnswerLayout();
                // A fresh name scope per templated item keeps "imgDrawing" unique within each row;
                // registering the same name twice in one scope would fail.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);

                layout.Children.Add(CreateAnswerHeader());

                Image imgDrawing = new Image { StyleId = "imgDrawing" };
                ((INameScope)nameScope).RegisterName("imgDrawing", imgDrawing);
                // Shown only when DrawingDisplayUrl converts to true; the blank box below binds
                // the same path through IsNullConverter, so the two are meant to take turns in the
                // one slot.
                imgDrawing.SetBinding(VisualElement.IsVisibleProperty, new Binding("DrawingDisplayUrl", converter: (IValueConverter)FindStaticResource("StringToBooleanConverter")));
                imgDrawing.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
                UriImageSource drawingSource = new UriImageSource
                {
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1)
                };
                // The Uri is bound rather than set once because a recycled cell gets a new
                // BindingContext; cached copies are reused for one day before being fetched again.
                drawingSource.SetBinding(UriImageSource.UriProperty, "DrawingDisplayUrl");
                imgDrawing.Source = drawingSource;
                // Each tappable view needs its own recognizer instance, so the factory is called
                // again for the blank box instead of sharing this one.
                imgDrawing.GestureRecognizers.Add(CreateDrawingTapGesture());
                layout.Children.Add(imgDrawing);

                BoxView emptyDrawing = new BoxView
                {
                    HeightRequest = 100d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };
                emptyDrawing.SetBinding(VisualElement.IsVisibleProperty, new Binding("DrawingDisplayUrl", converter: (IValueConverter)FindStaticResource("IsNullConverter")));
                emptyDrawing.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
                emptyDrawing.GestureRecognizers.Add(CreateDrawingTapGesture());
                layout.Children.Add(emptyDrawing);

                ChecklistAnswerFooter footer = new ChecklistAnswerFooter();
                // "." binds the footer to the same answer item the row shows.
                footer.SetBinding(BindableObject.BindingContextProperty, ".");
                layout.Children.Add(footer);

                return layout;
            });
        }

        private DataTemplate CreateTextAnswerTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout layout = CreateAnswerLayout();
                NameScope.SetNameScope(layout, new NameScope());

                layout.Children.Add(CreateAnswerHeader());

                Label textValue = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
                textValue.SetBinding(Label.TextProperty, "TextValue.Value");
                textValue.Style = (Style)FindStaticResource("dd");
                layout.Children.Add(textValue);

                return layout;
            });
        }

        private StackLayout CreateAnswerLayout()
        {
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            // Every answer row hides itself through the item's IsVisible, whatever its kind.
            layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            return layout;
        }

        private ChecklistAnswerHeader CreateAnswerHeader()
        {
            ChecklistAnswerHeader header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            return header;
        }

        private TapGestureRecognizer CreateDrawingTapGesture()
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += imgDrawingImage_Tapped;
            // Passes the whole answer item as the parameter so the Tapped handler knows which
            // answer's drawing to open.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tapGesture;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources for the same key; if neither has it,
            // null comes back and the cast at the call site yields a null converter or style.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        #endregion

        #endregion
    }
}
