/*
 * Shapes for the company's app setup and for answers about times. AppSetupModel carries text
 * settings plus lists of role display items and system labels. ZoneTimeModel, TimeValidationModel
 * and TimeDurationModel each hold one answer about a time.
 */
using System.Collections.Generic;
using RennoNia.Models.Shift;

namespace RennoNia.Models.UI
{
    /// <summary>
    /// The company's app settings, downloaded at start and kept in appsetup.json.
    /// </summary>
    public class AppSetupModel
    {
        public string AppTitle { get; set; }
        public string AppThemeColour { get; set; }
        /// <summary>
        /// Both arrive as text. ViewModelBase builds its display formats from CrossSettings keys,
        /// not from these properties.
        /// </summary>
        public string DateCulture { get; set; }
        public string DisplayTimeFormat { get; set; }
        public bool ShowNonShiftChecklistTab { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses it as a time.
        /// </summary>
        public string AppSetupLastUpdatedUTC { get; set; }
        /// <summary>
        /// Both lists lack initializers and are null until set.
        /// </summary>
        public List<ShiftRoleDisplayItem> ShiftRoleDisplayItems { get; set; }
        public List<SystemLabelItem> SystemLabels { get; set; }
    }

    public class SystemLabelItem
    {
        public string LabelKey { get; set; }
        public string LabelValue { get; set; }
        public string PluralLabelValue { get; set; }
    }

    public class ZoneTimeModel
    {
        public long Ticks { get; set; }
        /// <summary>
        /// Offset and OffsetDecimal are filled separately, and nothing here keeps them in step.
        /// </summary>
        public int Offset { get; set; }
        public decimal OffsetDecimal { get; set; }
        public string TimeZone { get; set; }
    }

    public class TimeValidationModel
    {
        public long Ticks { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// SkippedTime and Ambiguous are independent flags beside IsValid; EarlierMapping and
        /// LaterMapping are plain strings.
        /// </summary>
        public bool SkippedTime { get; set; }
        public bool Ambiguous { get; set; }
        public string Error { get; set; }
        public string EarlierMapping { get; set; }
        public string LaterMapping { get; set; }
    }

    public class TimeDurationModel
    {
        public bool IsValid { get; set; }
        public int Hours { get; set; }
        public int Mins { get; set; }
    }
}
