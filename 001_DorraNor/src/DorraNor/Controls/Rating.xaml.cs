/*
 * Star-rating control that builds a row of tappable labels inside slStarRating, one for each point
 * of MaxRating, and shows the first RatingValue of them as filled. Changing MaxRating rebuilds the
 * row, and changing the font size resizes the existing labels. A tap or a clear resets RatingValue
 * and restyles the row in place. RatingValue flows only from the control out to its binding
 * source, so the rating is chosen inside the control.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rating : ContentView
    {
        public Rating()
        {
            // InitializeComponent must run first because it creates slStarRating, which
            // UpdateRatingItems then fills with the default five labels.
            InitializeComponent();
            UpdateRatingItems();
        }

        #region [ Bindable Properties ]

        /// <summary>
        /// The value is stored as a byte, so there can be at most 255 items; the default is 5.
        /// </summary>
        public static BindableProperty MaxRatingProperty =
            BindableProperty.Create(nameof(MaxRating), typeof(byte), typeof(Rating), (byte)5, BindingMode.TwoWay);
        public byte MaxRating
        {
            get { return (byte)GetValue(MaxRatingProperty); }
            set
            {
                if (MaxRating != value)
                {
                    SetValue(MaxRatingProperty, value);
                }
                // This is raised even when the value is unchanged; the override below rebuilds
                // only if the label count differs, so an unchanged value causes no rebuild.
                OnPropertyChanged(nameof(MaxRating));
            }
        }

        public static BindableProperty RatingItemIconFontSizeProperty =
            BindableProperty.Create(nameof(RatingItemIconFontSize), typeof(double), typeof(Rating), (double)40, BindingMode.TwoWay);
        public double RatingItemIconFontSize
        {
            get { return (double)GetValue(RatingItemIconFontSizeProperty); }
            set
            {
                if (RatingItemIconFontSize != value)
                {
                    SetValue(RatingItemIconFontSizeProperty, value);
                }
                OnPropertyChanged(nameof(RatingItemIconFontSize));
            }
        }

        /// <summary>
        /// OneWayToSource: the control pushes the chosen rating out to the bound property, and null
        /// means no rating.
        /// </summary>
        public static BindableProperty RatingValueProperty =
            BindableProperty.Create(nameof(RatingValue), typeof(byte?), typeof(Rating), null, BindingMode.OneWayToSource);
        public byte? RatingValue
        {
            get { return (byte?)GetValue(RatingValueProperty); }
            set
            {
                if (RatingValue == value)
                {
                    return;
                }
                else if (RatingValue != value)
                {
                    SetValue(RatingValueProperty, value);
                }
                OnPropertyChanged(nameof(RatingValue));
            }
        }

        #endregion

        #region [ Methods ]

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == MaxRatingProperty.PropertyName)
            {
                //update rating item
                int maxRating = MaxRating;
                // A value of zero leaves the current labels in place, and a count that already
                // matches skips the rebuild, which keeps the existing handlers and styles.
                if (maxRating > 0 && maxRating != slStarRating.Children.Count)
                {
                    UpdateRatingItems();
                }
            }
            else if (propertyName == RatingItemIconFontSizeProperty.PropertyName)
            {
                foreach (var item in slStarRating.Children)
                {
                    // The cast relies on every child being a Label, which holds because only
                    // UpdateRatingItems adds children.
                    var element = (Label)item;
                    element.FontSize = RatingItemIconFontSize;
                }
            }
        }

        private void UpdateRatingItems()
        {
            foreach (var item in slStarRating.Children)
            {
                Label element = (Label)item;
                // Detaching the tap recognizers before the labels are dropped removes their
                // references to OnTapped.
                element.GestureRecognizers.Clear();
            }

            slStarRating.Children.Clear();

            int? ratingValue = RatingValue;
            int maxRating = MaxRating;

            for (int i = 1; i <= maxRating; i++)
            {
                Label ratingItem = new Label();
                ratingItem.FontFamily = "MIF";
                ratingItem.FontSize = RatingItemIconFontSize;
                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += OnTapped;
                ratingItem.GestureRecognizers.Add(tapGesture);
                // With RatingValue 3 and MaxRating 5, items 1 to 3 get the selected style and
                // items 4 and 5 the outline style; a null rating leaves all five unselected.
                SetRatingItemStyle(ratingItem, (i <= ratingValue && ratingValue != null));
                slStarRating.Children.Add(ratingItem);
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            Label senderItem = sender as Label;
            // The label's position gives the rating: tapping the third label, at index 2, sets
            // RatingValue to 3.
            RatingValue = Convert.ToByte(slStarRating.Children.IndexOf(senderItem) + 1);
            UpdateRatingSelection();
        }

        private void UpdateRatingSelection()
        {
            int? ratingValue = RatingValue;
            int maxRating = MaxRating;

            for (int i = 1; i <= maxRating; i++)
            {
                Label ratingItem = slStarRating.Children[i - 1] as Label;
                // Restyles the existing labels without rebuilding them; when RatingValue is null
                // the comparison is false for every item, so all of them show as unselected.
                SetRatingItemStyle(ratingItem, (i <= ratingValue));
            }
        }

        private void SetRatingItemStyle(Label label, bool selected)
        {
            if (selected)
            {
                label.Text = "\uDB81\uDCCE"; //nf-md-star
                // Selected items take the theme colour resource, and unselected ones take the
                // "textcolor" resource.
                label.TextColor = (Color)Application.Current.Resources[Constants.AppThemePrimaryColourKey];
            }
            else
            {
                label.Text = "\uDB81\uDCD2"; //nf-md-star_outline
                label.TextColor = (Color)Application.Current.Resources["textcolor"];
            }
        }

        private void OnClearRating(object sender, EventArgs e)
        {
            RatingValue = null;
            UpdateRatingSelection();
        }

        #endregion
    }
}
