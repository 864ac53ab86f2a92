using System.Collections.Generic;
using RennoNia.Models;
using SkiaSharp;

namespace DorraNor.Extensions
{
    /// <summary>
    /// The colours offered for drawing on a checklist picture.
    /// </summary>
    public static class SkiaSharpExtensions
    {
        /// <summary>
        /// Each colour's Value is its SKColor.ToString() form (#AARRGGBB), the form that a saved
        /// drawing colour is compared in.
        /// </summary>
        public static List<PhraseItemModel> GetSkiaColors()
        {
            var colors = new List<PhraseItemModel>();
            var id = 1;
            foreach (var (text, color) in new[] { ("Red", SKColors.Red), ("Blue", SKColors.Blue), ("Green", SKColors.Green), ("Yellow", SKColors.Yellow), ("Orange", SKColors.Orange), ("Black", SKColors.Black), ("White", SKColors.White) })
            {
                colors.Add(new PhraseItemModel { Id = id++, Text = text, FormattedText = text, Value = color.ToString() });
            }
            return colors;
        }
    }
}
