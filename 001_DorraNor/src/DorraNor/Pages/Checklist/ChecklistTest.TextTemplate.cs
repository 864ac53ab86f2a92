/*
 * Builds the row template for checklist questions: a label with the question text, a text entry
 * for text answers, a tappable camera icon and the captured photo. The factory runs once per item,
 * so each row gets its own controls, and every binding resolves against that item.
 * FindStaticResource supplies the label style and the image converter.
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
				var stackLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 5
				};

				var label = new Label();
				label.SetBinding(Label.TextProperty, new Binding("QuestionText"));
				label.Style = (Style)FindStaticResource("dt");
				label.HorizontalOptions = LayoutOptions.FillAndExpand;
				stackLayout.Children.Add(label);

				var entry = new Entry
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					IsVisible = false
				};
				entry.SetBinding(Entry.TextProperty, new Binding("TextValue"));
				// The entry starts hidden. This trigger sets IsVisible to true only while the
				// bound ChecklistAnswerTypeID matches "1", and the setting reverts when it stops
				// matching.
				var textAnswerTrigger = new DataTrigger(typeof(Entry))
				{
					Binding = new Binding("ChecklistAnswerTypeID"),
					Value = "1"
				};
				textAnswerTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				entry.Triggers.Add(textAnswerTrigger);
				stackLayout.Children.Add(entry);

				var cameraImage = new Image
				{
					Source = ImageSource.FromFile("Camera.png"),
					WidthRequest = 25.0,
					HeightRequest = 25.0
				};
				cameraImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowPhotos"));
				cameraImage.HorizontalOptions = LayoutOptions.Start;
				// Tapping the icon runs the item's StartCameraCommand. The icon is hidden unless
				// AllowPhotos is true.
				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("StartCameraCommand"));
				cameraImage.GestureRecognizers.Add(tapGestureRecognizer);
				stackLayout.Children.Add(cameraImage);

				var photoImage = new Image();
				photoImage.SetBinding(Image.SourceProperty, new Binding("ImagePath", BindingMode.OneWay,
					(IValueConverter)FindStaticResource("ImagePathToImageSourceConverter")));
				photoImage.Aspect = Aspect.AspectFill;
				stackLayout.Children.Add(photoImage);

				return stackLayout;
			});
		}

		/// <summary>
		/// Page resources take precedence over application resources that have the same key. When
		/// neither holds the key, this returns null, so the callers' casts give a null style or
		/// converter instead of throwing.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
