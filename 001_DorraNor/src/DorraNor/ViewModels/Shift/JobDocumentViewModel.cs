/*
 * Holds the file name and URL of one job document, copied in by Update from a JobDocumentModel. It
 * also provides a command that opens that URL through the Xamarin.Essentials Launcher. A failure
 * to open the URL is reported through the view model's message rather than thrown.
 */
namespace DorraNor.ViewModels.Shift
{
    using System;
    using System.Windows.Input;
    using Xamarin.Forms;
    using RennoNia.Models.Shift;
    using Xamarin.Essentials;

    public class JobDocumentViewModel : ViewModelBase
    {
        #region variables
        private string _FileName;
        private string _DocumentUrl;
        private ICommand _DownloadJobDocumentCommand;
        #endregion

        #region objects
        public string FileName
        {
            get => this._FileName;
            set
            {
                if (string.Equals(_FileName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _FileName = value;
                RaisePropertyChanged(BindablePropertyChange.FileName);
            }
        }

        public string DocumentUrl
        {
            get => this._DocumentUrl;
            set
            {
                if (string.Equals(_DocumentUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _DocumentUrl = value;
                RaisePropertyChanged(BindablePropertyChange.DocumentUrl);
            }
        }

        public ICommand DownloadJobDocumentCommand
        {
            get => this._DownloadJobDocumentCommand;
            set
            {
                if (Equals(_DownloadJobDocumentCommand, value))
                {
                    return;
                }

                _DownloadJobDocumentCommand = value;
                RaisePropertyChanged(BindablePropertyChange.DownloadJobDocumentCommand);
            }
        }
        #endregion

        #region constructors
        public JobDocumentViewModel()
        {
            this.Initialize();
        }
        #endregion

        #region methods
        /// <summary>
        /// A plain copy of both values; each setter raises a change only if the text differs.
        /// </summary>
        public void Update(JobDocumentModel model)
        {
            this.FileName = model.FileName;
            this.DocumentUrl = model.DocumentUrl;
        }

        private void Initialize()
        {
            this.RegisterCommands();
        }
        #endregion

        #region events
        private void RegisterCommands()
        {
            // The command is wired up at construction, so it exists before Update supplies a URL.
            this.DownloadJobDocumentCommand = new Command(this.DownloadJobDocument);
        }

        /// <summary>
        /// Async void, because a Command cannot await its action, so an exception from OpenAsync
        /// (an empty or malformed URL, or no app to open it) is shown as the message.
        /// </summary>
        private async void DownloadJobDocument()
        {
            try
            {
                // Opens whatever DocumentUrl holds at the moment of the tap, so it relies on
                // Update having run first.
                await Launcher.OpenAsync(this.DocumentUrl);
            }
            catch (Exception e)
            {
                this.SetMessage(e.Message, true);
            }
        }
        #endregion
    }
}
