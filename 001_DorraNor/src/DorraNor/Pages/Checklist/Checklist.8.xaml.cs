namespace DorraNor.Pages.Checklist
{
	using System.Linq;

	using Xamarin.Forms;
	using Xamarin.Forms.Internals;

	public partial class Checklist
	{
		private sealed partial class hb
		{
			internal object LoadDataTemplate()
			{
				var answerLayout = new StackLayout();
				var nameScope = new NameScope();
				// The scope is attached before "slChoices" is registered, so the name resolves
				// within this answer section only.
				NameScope.SetNameScope(answerLayout, nameScope);
				var choicesLayout = new StackLayout();
				((INameScope)nameScope).RegisterName("slChoices", choicesLayout);
				// Keeps any StyleId already set and only falls back to the registered name.
				if (choicesLayout.StyleId == null)
					choicesLayout.StyleId = "slChoices";

				answerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
				answerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				answerLayout.VerticalOptions = LayoutOptions.StartAndExpand;
				answerLayout.Orientation = StackOrientation.Vertical;
				answerLayout.Spacing = 5.0;

				var answerHeader = new Controls.ChecklistAnswerHeader();
				answerHeader.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
				answerLayout.Children.Add(answerHeader);

				choicesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AnswerChoices.Value"));
				choicesLayout.Orientation = StackOrientation.Vertical;
				choicesLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				choicesLayout.VerticalOptions = LayoutOptions.StartAndExpand;

				var choiceLoader = new hc();
				// The lambda runs once per item when the layout builds it, so fields set on
				// choiceLoader after this line are already in place by then.
				DataTemplate choiceTemplate = new DataTemplate(() => choiceLoader.LoadDataTemplate());
				// The new list puts this template's own elements ahead of the inherited ones, so
				// the item loader finds the nearest resources first.
				choiceLoader.parentValues = new object[] { choiceTemplate, choicesLayout, answerLayout }
					.Concat(parentValues)
					.ToArray();
				choiceLoader.root = root;
				BindableLayout.SetItemTemplate(choicesLayout, choiceTemplate);
				answerLayout.Children.Add(choicesLayout);

				var errorLabel = new Label();
				errorLabel.SetBinding(
					Label.TextProperty,
					new Binding("AnswerChoices.Errors", converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
				errorLabel.SetBinding(
					VisualElement.IsVisibleProperty,
					new Binding("AnswerChoices.Errors", converter: FindResource("ValidationErrorVisibilityConverter") as IValueConverter));
				errorLabel.Style = FindResource("error") as Style;
				answerLayout.Children.Add(errorLabel);

				var answerFooter = new Controls.ChecklistAnswerFooter();
				answerFooter.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
				answerLayout.Children.Add(answerFooter);
				return answerLayout;
			}

			/// <summary>
			/// Looks up a resource from the nearest element outward: each entry of parentValues in
			/// order, then the page root, then the application. Returns null when no level has the
			/// key, so the "as" casts below yield a null converter or style.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				if (root?.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
					return pageValue;
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}

			internal sealed partial class hc
			{
				internal object[] parentValues;
				internal Checklist root;

				public hc()
				{
				}
			}
		}
	}
}
