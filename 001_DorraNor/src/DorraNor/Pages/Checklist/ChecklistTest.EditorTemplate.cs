/*
 * Builds the item template for a checklist question: a styled question label, a text editor shown
 * only for one answer type, a camera icon that runs the bound command when tapped, and a photo
 * preview. Styles and the converter come from page resources first, then application resources.
 */
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
	public partial class ChecklistTest : ContentPage
	{
		private DataTemplate CreateQuestionTemplate()
		{
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 5
				};

				var questionLabel = new Label();
				questionLabel.SetBinding(Label.TextProperty, "QuestionText");
				questionLabel.Style = (Style)FindStaticResource("dt");
				questionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
				layout.Children.Add(questionLabel);

				var answerEditor = new Editor
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					IsVisible = false,
					HeightRequest = 150
				};
				answerEditor.SetBinding(Editor.TextProperty, "TextValue");
				// The editor starts hidden, so it appears only while the bound
				// ChecklistAnswerTypeID matches "2".
				var textAnswerTrigger = new DataTrigger(typeof(Editor))
				{
					Binding = new Binding("ChecklistAnswerTypeID"),
					Value = "2"
				};
				textAnswerTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				answerEditor.Triggers.Add(textAnswerTrigger);
				layout.Children.Add(answerEditor);

				var cameraImage = new Image
				{
					Source = "Camera.png",
					WidthRequest = 25,
					HeightRequest = 25,
					HorizontalOptions = LayoutOptions.Start
				};
				cameraImage.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
				var cameraTap = new TapGestureRecognizer();
				cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
				cameraImage.GestureRecognizers.Add(cameraTap);
				layout.Children.Add(cameraImage);

				var photoImage = new Image();
				// If the converter key is not found, the cast yields null and the binding runs
				// without a converter.
				photoImage.SetBinding(Image.SourceProperty, new Binding("ImagePath", BindingMode.TwoWay, (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter")));
				photoImage.Aspect = Aspect.AspectFill;
				layout.Children.Add(photoImage);

				return layout;
			});
		}

		private object FindStaticResource(string key)
		{
			object value;
			// Page resources win over application resources when both define the key.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// With no match anywhere, callers' casts get null rather than throwing.
			return null;
		}
	}
}
