/*
 * Builds, in code, the item template for checklist questions. Each item shows its question text
 * and a choice picker that appears only for one answer type. It also shows a camera icon, bound to
 * the item's photo flag and command, and a photo bound to the item's image path through a
 * converter. Styles and converters are looked up in the page's resources first, then in the
 * application's.
 */
using System.Runtime.CompilerServices;
using Plugin.Media;
using Plugin.Media.Abstractions;
using DorraNor.BLL;
using DorraNor.Common.UserPermission;
using DorraNor.Controls;
using DorraNor.Models;
using DorraNor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.Annotations;

namespace DorraNor.Pages.Checklist
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChecklistTest : ContentPage
	{
		private DataTemplate CreateQuestionTemplate()
		{
			// The factory runs for each item it builds, and every binding resolves against that
			// item's BindingContext.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 5d
				};

				var questionLabel = new Label
				{
					Style = (Style)FindStaticResource("dt"),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				questionLabel.SetBinding(Label.TextProperty, "QuestionText");
				layout.Children.Add(questionLabel);

				var answerPicker = new Picker
				{
					Title = "---Select---",
					IsVisible = false
				};
				answerPicker.SetBinding(Picker.ItemsSourceProperty, "AnserChoices");
				answerPicker.ItemDisplayBinding = new Binding("Text");
				answerPicker.SetBinding(Picker.SelectedItemProperty, "SelectedChoice");
				// The picker starts hidden. This trigger shows it only while ChecklistAnswerTypeID
				// equals "9", and the hidden default returns when it no longer does.
				var choiceTrigger = new DataTrigger(typeof(Picker))
				{
					Binding = new Binding("ChecklistAnswerTypeID"),
					Value = "9"
				};
				choiceTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				answerPicker.Triggers.Add(choiceTrigger);
				layout.Children.Add(answerPicker);

				var cameraImage = new Image
				{
					Source = "Camera.png",
					WidthRequest = 25d,
					HeightRequest = 25d,
					HorizontalOptions = LayoutOptions.Start
				};
				cameraImage.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
				var cameraTap = new TapGestureRecognizer();
				cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
				cameraImage.GestureRecognizers.Add(cameraTap);
				layout.Children.Add(cameraImage);

				var photoImage = new Image
				{
					Aspect = Aspect.AspectFill
				};
				// If the converter key is found nowhere, the lookup yields null and the binding
				// runs without a converter.
				photoImage.SetBinding(Image.SourceProperty, "ImagePath",
					converter: (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter"));
				layout.Children.Add(photoImage);

				return layout;
			});
		}

		/// <summary>
		/// A key in the page's resources overrides the same key in the application's. A key found
		/// in neither returns null instead of throwing.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
