using System;
using System.IO;
using DorraNor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Core
{
    /// <summary>
    /// Load PDFViewer UI.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewer : ContentPage
    {
        private FileStream pdfDocumentStream;

        /// <summary>
        /// Instance of PDF Doc Stream.
        /// </summary>
        private FileStream PDFDocumentStream
        {
            get
            {
                return this.pdfDocumentStream;
            }

            set
            {
                // Skips the change notification when the same stream (or null again) is assigned.
                if (object.Equals(this.pdfDocumentStream, value))
                {
                    return;
                }
                this.pdfDocumentStream = value;
                this.OnPropertyChanged(nameof(PDFDocumentStream));
            }
        }

        public PDFViewer()
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, false);
            // Set the title of the Shell while navigating to this page.
            NavigationService.SetShellTitle(this, "Document Viewer");
        }

        /// <summary>
        /// Loads a PDF document inside the given file path.
        /// </summary>
        public void LoadPDF(string filePath)
        {
            try //dispose previous PDF document stream
            {
                // A failed dispose of the old stream must not stop the new file from loading, so
                // its error is swallowed.
                PDFDocumentStream?.Dispose();
            }
            catch { }
            PDFDocumentStream = null;
            try //load the PDF file from the file path
            {
                PDFDocumentStream = File.OpenRead(filePath);
                // Rewinds the fresh stream so the viewer always reads from the first byte.
                PDFDocumentStream.Seek(0, SeekOrigin.Begin);
                sfPdfViewer.LoadDocument(PDFDocumentStream);
                lblMessage.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Display the error message.
                lblMessage.Text = "Failed to load file, Please try again. " + ex.Message;
                // A later successful load hides the label again.
                lblMessage.IsVisible = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                sfPdfViewer?.Unload();    //dispose syncfusion viewer
            }
            catch { }
            // After this the field is null, so a later LoadPDF on this instance would throw inside
            // its try and show the error label instead of a document.
            sfPdfViewer = null;

            try //dispose PDF document stream
            {
                // Disposed after Unload so the viewer is no longer reading from the stream when it
                // closes.
                PDFDocumentStream?.Dispose();
            }
            catch { }
            PDFDocumentStream = null;
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            await NavigationService.NavigateTo("..");
        }
    }
}
