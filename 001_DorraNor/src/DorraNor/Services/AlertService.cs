/*
 * Wraps the current Shell's alert dialog in two static helpers, one that only informs and one that
 * returns the user's choice.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorraNor.Services
{
    public class AlertService
    {
        public static async Task Alert(string title, string message, string cancelTitle)
        {
            await Shell.Current.DisplayAlert(title, message, cancelTitle);
        }

        public static async Task<bool> Confirm(string title, string message, string acceptTitle, string cancelTitle)
        {
            // True when the user taps acceptTitle, false for cancelTitle.
            return await Shell.Current.DisplayAlert(title, message, acceptTitle, cancelTitle);
        }
    }
}
