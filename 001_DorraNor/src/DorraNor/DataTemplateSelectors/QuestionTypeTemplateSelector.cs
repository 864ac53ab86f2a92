/*
 * Maps the answer type of a ChecklistAnswerViewModel to one of the templates assigned in XAML. An
 * item of another type, or an answer with no type, gets DefaultTemplate. A template property left
 * unset returns null.
 */
using DorraNor.ViewModels.Checklist;
using RennoNia.Models.Enums;
using Xamarin.Forms;

namespace DorraNor.DataTemplateSelectors
{
    /// <summary>
    /// Picks the template of a checklist answer by its answer type; a type this app doesn't know
    /// gets DefaultTemplate.
    /// </summary>
    public class QuestionTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate EditorTemplate { get; set; }
        public DataTemplate NumberTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate TimeTemplate { get; set; }
        public DataTemplate TickTemplate { get; set; }
        public DataTemplate TickBoxesTemplate { get; set; }
        public DataTemplate OptionButtonsTemplate { get; set; }
        public DataTemplate DropDownListTemplate { get; set; }
        public DataTemplate SignatureTemplate { get; set; }
        public DataTemplate DrawingTemplate { get; set; }
        public DataTemplate UniqueIdTemplate { get; set; }
        public DataTemplate DocumentTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // If the item is not an answer view model, the as-cast and ?. give null, and the
            // nullable cast sends it to the default case instead of throwing.
            switch ((DataTypes?)(item as ChecklistAnswerViewModel)?.ChecklistAnswerTypeId)
            {
                case DataTypes.Text: return TextTemplate;
                // Multi-line text gets the editor template, while single-line text gets
                // TextTemplate.
                case DataTypes.TextMultiLine: return EditorTemplate;
                case DataTypes.Number: return NumberTemplate;
                case DataTypes.Date: return DateTemplate;
                case DataTypes.Time: return TimeTemplate;
                case DataTypes.Tickbox: return TickTemplate;
                case DataTypes.MultiSelectTickBoxes: return TickBoxesTemplate;
                case DataTypes.OptionButtons: return OptionButtonsTemplate;
                case DataTypes.DropDownList: return DropDownListTemplate;
                case DataTypes.Signature: return SignatureTemplate;
                case DataTypes.Drawing: return DrawingTemplate;
                case DataTypes.UniqueId: return UniqueIdTemplate;
                case DataTypes.Document: return DocumentTemplate;
                // This case covers any enum value without its own case, including any added to
                // DataTypes later.
                default: return DefaultTemplate;
            }
        }
    }
}
