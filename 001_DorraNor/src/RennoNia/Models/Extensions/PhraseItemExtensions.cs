using System.Collections.Generic;

using RennoNia.Models;
using RennoNia.Models.Client;

namespace RennoNia.Models.Extensions
{
    /// <summary>
    /// Helper extensions class for PhraseItemModels.
    /// </summary>
    public static class PhraseItemExtensions
    {
        /// <summary>
        /// Converts a list of phrase items to a list of phrase items with a captioned item.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="captionText">The caption text.</param>
        public static List<PhraseItemModel> ToCaptionedList(this List<PhraseItemModel> items, string captionText)
        {
            return items.ToCaptionedList(new PhraseItemModel
            {
                Text = captionText,
                FormattedText = captionText,
                Id = 0,
                Value = null
            });
        }

        /// <summary>
        /// Converts a list of phrase items to a list of phrase items with a captioned item.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="caption">The captioned item.</param>
        public static List<PhraseItemModel> ToCaptionedList(this List<PhraseItemModel> items, PhraseItemModel caption)
        {
            if (items != null)
            {
                // The list is changed in place, so the caller's list also gains the caption at
                // index 0; calling this twice adds two captions.
                items.Insert(0, caption);
            }
            else
            {
                // A null list becomes a list holding only the caption.
                items = new List<PhraseItemModel> { caption };
            }
            return items;
        }

        public static List<ClientPhraseItemModel> ToCaptionedList(this List<ClientPhraseItemModel> items, string captionText)
        {
            return items.ToCaptionedList(new ClientPhraseItemModel
            {
                Text = captionText,
                FormattedText = captionText,
                Id = 0,
                Value = null
            });
        }
        public static List<ClientPhraseItemModel> ToCaptionedList(this List<ClientPhraseItemModel> items, ClientPhraseItemModel caption)
        {
            if (items != null)
            {
                items.Insert(0, caption);
            }
            // Unlike the PhraseItemModel overload, a null list stays null here.
            return items;
        }

        public static bool HasValue(this PhraseItemModel item)
        {
            if (item != null && !string.IsNullOrEmpty(item.Value))
            {
                return true;
            }
            return false;
        }
        public static bool HasId(this PhraseItemModel item)
        {
            if (item != null && item.Id != 0)
            {
                return true;
            }
            return false;
        }
        public static PhraseItemModel GetPhraseItem(int id, string text)
        {
            return new PhraseItemModel
            {
                Id = id,
                Text = text,
                FormattedText = text,
                Value = id.ToString()
            };
        }
    }
}
