/*
 * Wraps one phrase item model for binding. Update copies a model's fields into the properties, and
 * GetData builds a new model from them. Each setter ignores an equal value and otherwise raises a
 * property-change notice. Strings are compared ordinally, so "a" to "A" counts as a change.
 */
using System;
using RennoNia.Models;

namespace DorraNor.ViewModels
{
    public class PhraseItemViewModel : ViewModelBase
    {
        bool selected;
        int id;
        string value;
        string text;
        string group;
        /// <summary>
        /// A public field that the owner may set or leave null; it is invoked only when Selected
        /// actually changes.
        /// </summary>
        public Action OnSelectionChanged;
        public int Id
        {
            get { return id; }
            set
            {
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Value
        {
            get { return this.value; }
            set
            {
                if (string.Equals(this.value, value, StringComparison.Ordinal))
                    return;

                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        public string Text
        {
            get { return text; }
            set
            {
                if (string.Equals(text, value, StringComparison.Ordinal))
                    return;

                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    OnPropertyChanged(nameof(Selected));
                    // Runs after the Selected notice, so handlers already see the new value.
                    OnSelectionChanged?.Invoke();
                }
            }
        }

        public string ItemGroup
        {
            get { return group; }
            set
            {
                if (string.Equals(group, value, StringComparison.Ordinal))
                    return;

                group = value;
                OnPropertyChanged(nameof(ItemGroup));
            }
        }

        /// <summary>
        /// Assigns through the setters, so only differing fields raise notices, and a changed
        /// Selected also fires OnSelectionChanged during the update.
        /// </summary>
        public void Update(PhraseItemModel model)
        {
            Id = model.Id;
            Value = model.Value;
            Text = model.Text;
            Selected = model.Selected;
            ItemGroup = model.ItemGroup;
        }

        /// <summary>
        /// Builds a fresh model on each call, so later edits to this view model do not change a
        /// model already returned.
        /// </summary>
        public PhraseItemModel GetData()
        {
            return new PhraseItemModel
            {
                Id = Id,
                Value = Value,
                Text = Text,
                Selected = Selected,
                ItemGroup = ItemGroup
            };
        }
    }
}
