using Xamarin.Forms;
using DorraNor.Controls;

namespace DorraNor.Pages.Checklist {
    public partial class Checklist : ContentPage {

		object LoadDataTemplate ()
		{
			var root = new StackLayout ();
			root.SetBinding (VisualElement.IsVisibleProperty, "IsVisible");
			root.HorizontalOptions = LayoutOptions.FillAndExpand;
			root.VerticalOptions = LayoutOptions.StartAndExpand;
			root.Orientation = StackOrientation.Vertical;
			root.Spacing = 5.0;

			var checklistAnswerHeader = new ChecklistAnswerHeader ();
			checklistAnswerHeader.SetBinding (BindableObject.BindingContextProperty, ".");
			root.Children.Add (checklistAnswerHeader);

			var entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
			entry.Keyboard = Keyboard.Numeric;
			entry.SetBinding (Entry.TextProperty, "NumberValue.Value");
			entry.SetBinding (VisualElement.IsEnabledProperty, "CanEdit");
			var state = new VisualState () { Name = "Disabled" };
			var setter = new Setter () { Property = VisualElement.BackgroundColorProperty };
			setter.Value = FindResource ("colorSecondary");
			state.Setters.Add (setter);
			var group = new VisualStateGroup ();
			group.States.Add (state);
			VisualStateManager.GetVisualStateGroups (entry).Add (group);
			root.Children.Add (entry);

			var label = new Label ();
			label.SetBinding (Label.TextProperty, new Binding ("NumberValue.Errors", converter: (IValueConverter)FindResource ("FirstValidationErrorConverter")));
			label.SetBinding (VisualElement.IsVisibleProperty, new Binding ("NumberValue.Errors", converter: (IValueConverter)FindResource ("ValidationErrorVisibilityConverter")));
			label.Style = (Style)FindResource ("error");
			root.Children.Add (label);

			var checklistAnswerFooter = new ChecklistAnswerFooter ();
			checklistAnswerFooter.SetBinding (BindableObject.BindingContextProperty, ".");
			root.Children.Add (checklistAnswerFooter);
			return root;
		}

		object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources [key];
		}
	}
}
