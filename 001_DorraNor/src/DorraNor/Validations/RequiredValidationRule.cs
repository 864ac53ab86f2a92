/*
 * Decides whether a required field has a value, with DataType choosing what counts as filled:
 * non-blank text, at least one selected item in a phrase collection, or a drop-down item with a
 * non-empty Value. Setting Enabled to false makes every value pass, and a null value fails
 * whenever the rule is enabled.
 */
using System;
using System.Linq;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Enums;
using DorraNor.ViewModels;

namespace DorraNor.Validations
{

    public class RequiredValidationRule<T> : IValidationRule<T>
    {
        public DataTypes DataType { get; set; }
        public string Error { get; set; }
        public bool Enabled { get; set; }

        public RequiredValidationRule()
        {
            // Rules start enabled, so a field is required unless a caller clears Enabled.
            Enabled = true;
        }

        public bool Validate(T value)
        {
            if (Enabled)
            {
                if (value == null)
                {
                    return false;
                }

                var isValid = true;

                switch (DataType)
                {
                    case DataTypes.Text:
                    case DataTypes.TextMultiLine:
                        // Trim makes whitespace-only text count as empty, so "   " fails.
                        if (string.IsNullOrEmpty(value.ToString().Trim()))
                        {
                            isValid = false;
                        }
                        break;
                    case DataTypes.OptionButtons:
                    case DataTypes.MultiSelectTickBoxes:
                        // The value must be exactly this collection type; any other type fails
                        // even if it holds selected items.
                        if (!(value is ObservableRangeCollection<PhraseItemViewModel> list && list.Any(v => v.Selected)))
                        {
                            isValid = false;
                        }
                        break;
                    case DataTypes.DropDownList:
                        string selectedValue = null;

                        // Types are compared exactly, so for any other T selectedValue stays null
                        // and the field fails.
                        if (typeof(T) == typeof(PhraseItemViewModel))
                        {
                            selectedValue = (value as PhraseItemViewModel)?.Value;
                        }
                        else if (typeof(T) == typeof(PhraseItemModel))
                        {
                            selectedValue = (value as PhraseItemModel)?.Value;
                        }

                        if (string.IsNullOrEmpty(selectedValue))
                        {
                            isValid = false;
                        }
                        break;
                }

                // DataTypes not listed in the switch pass once the value is non-null.
                return isValid;
            }

            return true;
        }
    }
}
