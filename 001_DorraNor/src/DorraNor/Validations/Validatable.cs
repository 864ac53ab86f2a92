/*
 * Holds one bindable value of type T together with its validation rules and the error messages
 * from the last check. Setting Value to a different value raises PropertyChanged and then
 * OnValueChanged. Validate runs every rule against Value and stores the Error text of each failing
 * rule, and IsValid reflects whether that list is empty. SetRequired keeps the Required flag in
 * step with a RequiredValidationRule<T> already in ValidationRules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DorraNor.Validations
{
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    public class Validatable<T> : IValidate, INotifyPropertyChanged
    {
        private T value;
        private bool required;
        private List<string> errors;
        public Action OnValueChanged;

        public bool Required
        {
            get => required;
            set
            {
                if (required == value)
                {
                    return;
                }

                required = value;
                OnPropertyChanged(nameof(Required));
            }
        }

        public List<IValidationRule<T>> ValidationRules { get; set; }

        public List<string> Errors
        {
            get => errors;
            set
            {
                // Lists compare by reference here, so assigning any new list raises IsValid and
                // then Errors, even when the contents match.
                if (Equals(errors, value))
                {
                    return;
                }

                errors = value;
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(Errors));
            }
        }

        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value))
                {
                    return;
                }

                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    OnPropertyChanged(nameof(Value));
                    OnValueChanged?.Invoke();
                }
            }
        }

        public bool IsValid => !Errors.Any();

        public Validatable()
        {
            Required = false;
            Errors = new List<string>();
            ValidationRules = new List<IValidationRule<T>>();
        }

        public void SetRequired(bool required)
        {
            // Matches only the exact RequiredValidationRule<T> type; with no such rule nothing
            // changes, including Required, and more than one throws from SingleOrDefault.
            if (ValidationRules.SingleOrDefault(vr => vr.GetType() == typeof(RequiredValidationRule<T>)) is RequiredValidationRule<T> requiredValidationRule)
            {
                requiredValidationRule.Enabled = required;
                Required = required;
            }
        }

        public bool Validate()
        {
            // Clearing first empties the old list instance for anyone still holding it, and the
            // new list then raises the notifications; with two rules and one failing, Errors ends
            // with one message and the method returns false.
            Errors.Clear();
            Errors = ValidationRules.Where(v => !v.Validate(Value)).Select(v => v.Error).ToList();
            return !Errors.Any();
        }

        public void ClearValidationRules()
        {
            ValidationRules = new List<IValidationRule<T>>();
        }

        public void ClearErrors()
        {
            Errors = new List<string>();
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
