using DorraNor.Controls;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
	public partial class Checklist
	{
		private View LoadTextAnswerTemplate()
		{
			var layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 5d
			};
			layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

			var header = new ChecklistAnswerHeader();
			// Header and footer get the whole answer as their binding context.
			header.SetBinding(BindableObject.BindingContextProperty, ".");
			layout.Children.Add(header);

			var editor = new Editor
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			editor.SetBinding(Editor.TextProperty, "TextValue.Value");
			editor.SetBinding(VisualElement.HeightRequestProperty, "EditorHeight");
			editor.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

			// "Disabled" is the state name Xamarin.Forms applies when IsEnabled is false, so the
			// shading follows the CanEdit binding with no extra code.
			var disabledState = new VisualState { Name = "Disabled" };
			disabledState.Setters.Add(new Setter
			{
				Property = VisualElement.BackgroundColorProperty,
				Value = FindTemplateResource("colorSecondary")
			});
			var stateGroup = new VisualStateGroup();
			stateGroup.States.Add(disabledState);
			VisualStateManager.GetVisualStateGroups(editor).Add(stateGroup);
			layout.Children.Add(editor);

			var errorLabel = new Label();
			// Text and visibility both read TextValue.Errors through separate converters, so the
			// label shows only the first error and hides when there is none.
			errorLabel.SetBinding(Label.TextProperty, new Binding("TextValue.Errors",
				converter: (IValueConverter)FindTemplateResource("FirstValidationErrorConverter")));
			errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TextValue.Errors",
				converter: (IValueConverter)FindTemplateResource("ValidationErrorVisibilityConverter")));
			errorLabel.Style = (Style)FindTemplateResource("error");
			layout.Children.Add(errorLabel);

			var footer = new ChecklistAnswerFooter();
			footer.SetBinding(BindableObject.BindingContextProperty, ".");
			layout.Children.Add(footer);

			return layout;
		}

		/// <summary>
		/// Page resources win over app resources for the same key; a key found in neither throws
		/// from the application dictionary lookup.
		/// </summary>
		private object FindTemplateResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
