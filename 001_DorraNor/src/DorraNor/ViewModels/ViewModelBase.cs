using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.Settings;
using DorraNor.Models;
using DorraNor.Pages.Core;
using DorraNor.Services;
using DorraNor.Validations;
using Xamarin.Essentials;

namespace DorraNor.ViewModels
{
    /// <summary>
    /// Base of every view model: busy and message state, property notification, load/unload hooks
    /// and validation of the registered Validatables.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool busy;
        public bool Busy
        {
            get => busy;
            set
            {
                if (busy == value) return;
                busy = value;
                OnPropertyChanged(nameof(Busy));
            }
        }

        private bool loaded;
        public bool Loaded
        {
            get => loaded;
            set
            {
                if (loaded == value) return;
                loaded = value;
                OnPropertyChanged(nameof(Loaded));
            }
        }

        private bool refreshing;
        public bool Refreshing
        {
            get => refreshing;
            set
            {
                if (refreshing == value) return;
                refreshing = value;
                OnPropertyChanged(nameof(Refreshing));
            }
        }

        private string message;
        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value)) return;
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private bool isErrorMessage;
        public bool IsErrorMessage
        {
            get => isErrorMessage;
            set
            {
                if (isErrorMessage == value) return;
                isErrorMessage = value;
                OnPropertyChanged(nameof(IsErrorMessage));
            }
        }

        /// <summary>
        /// Whether the page loads its data the next time it appears; a page sets it back to true
        /// when it skipped a load.
        /// </summary>
        public bool LoadOnAppearing { get; set; } = true;

        /// <summary>
        /// The wrappers checked by Validate, in the order they were added.
        /// </summary>
        public List<IValidate> Validatables { get; } = new List<IValidate>();

        public string DisplayDateFormat => CrossSettings.Current.GetValueOrDefault(Constants.DateCultureKey, DateCultures.AU) == DateCultures.US ? "MM/dd/yyyy" : "dd/MM/yyyy";

        public string DisplayTimeFormat => CrossSettings.Current.GetValueOrDefault(Constants.DisplayTimeFormatKey, DisplayTimeFormats.TwentyFourHour) == DisplayTimeFormats.TwelveHour ? "h:mm tt" : "HH:mm";

        public void SetMessage(string message, bool isError)
        {
            IsErrorMessage = isError;
            Message = message;
        }

        public void ClearMessage()
        {
            SetMessage(string.Empty, false);
        }

        /// <summary>
        /// Loaded is left to the view model's own load, which pages check before loading again.
        /// </summary>
        public virtual void OnLoad()
        {
        }

        public virtual void OnUnload()
        {
        }

        /// <summary>
        /// Runs every validatable, so each one shows its own errors, and is true when all pass.
        /// </summary>
        public virtual bool Validate()
        {
            var valid = true;
            foreach (var validatable in Validatables)
            {
                valid = validatable.Validate() && valid;
            }
            return valid;
        }

        /// <summary>
        /// The device's last known position, else a fresh reading; no position is not an error.
        /// </summary>
        public async Task<GeoLocationModel> GetCurrentLocation()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                if (location != null)
                {
                    return new GeoLocationModel { LocationAvailable = true, Latitude = (decimal)location.Latitude, Longitude = (decimal)location.Longitude };
                }
            }
            catch (Exception)
            {
            }
            return new GeoLocationModel { LocationAvailable = false };
        }

        /// <summary>
        /// Shows a downloaded document inside the app: a PDF in the PDF viewer, anything else in
        /// the image viewer.
        /// </summary>
        public async Task OpenDocument(string filePath)
        {
            if (string.Equals(Path.GetExtension(filePath), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                var viewer = new PDFViewer();
                viewer.LoadPDF(filePath);
                await NavigationService.PushAsync(viewer);
            }
            else
            {
                var viewer = new ImageViewer();
                viewer.LoadImage(filePath);
                await NavigationService.PushAsync(viewer);
            }
        }

        /// <summary>
        /// Hands a downloaded document to another app of the device.
        /// </summary>
        public async Task OpenDocumentInApp(string filePath)
        {
            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(filePath) });
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public virtual void Dispose()
        {
            Validatables.Clear();
        }
    }
}
