namespace DorraNor.Pages.Checklist
{
    using DorraNor.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class Checklist : ContentPage
    {
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(Checklist));
            this.sectionHeader = ((ScrollView)this.FindByName("sectionHeader"));
            this.svCurrentAnswers = ((ScrollView)this.FindByName("svCurrentAnswers"));
            this.canvasView = ((SkiaSharp.Views.Forms.SKCanvasView)this.FindByName("canvasView"));
            this.btnUpdateDrawing = ((Button)this.FindByName("btnUpdateDrawing"));
            this.btnCancelDrawing = ((Button)this.FindByName("btnCancelDrawing"));
            this.btnClearDrawing = ((Button)this.FindByName("btnClearDrawing"));
            this.btnCloseDrawing = ((Button)this.FindByName("btnCloseDrawing"));
        }

        /// <summary>
        /// Builds the row template for questions this app version cannot render: the usual answer
        /// header plus a fixed message asking the user to update the app.
        /// </summary>
        private DataTemplate CreateUnsupportedQuestionTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };
                // Hidden questions collapse the whole row, message included.
                layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var header = new ChecklistAnswerHeader();
                // Binding to "." hands the whole question item to the header, so it shows the same
                // title as supported questions.
                header.SetBinding(BindableObject.BindingContextProperty, ".");
                layout.Children.Add(header);

                var message = new Label
                {
                    Text = "You have an old version of the app that does not support this question type. Please update your app before continuing."
                };
                object errorStyle = null;
                // Looks up the "error" style on the page first and falls back to the application
                // resources; if neither defines it, the cast below yields null and the label keeps
                // its default look.
                if ((this.Resources == null || !this.Resources.TryGetValue("error", out errorStyle))
                    && Application.Current != null)
                {
                    Application.Current.Resources.TryGetValue("error", out errorStyle);
                }
                message.Style = errorStyle as Style;
                layout.Children.Add(message);

                return layout;
            });
        }
    }
}
