// Stand-in for Syncfusion.SfPdfViewer.XForms.SfPdfViewer: no pages are rendered; LoadDocument
// counts the page objects (/Type /Page, not /Pages) in the PDF's bytes and shows "PDF: N pages"
// in a label, which is what the phone prints.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    /// <summary>
    /// PDF viewer showing the loaded document's page count.
    /// </summary>
    public class SfPdfViewer : ContentView
    {
        private readonly Label label = new Label();

        public SfPdfViewer()
        {
            Content = label;
        }

        public bool IsToolbarVisible { get; set; } = true;

        public int PageCount { get; private set; }

        /// <summary>
        /// Reads the document from the stream's position; throws when it is not a PDF.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var text = Encoding.Latin1.GetString(bytes.ToArray());
            if (!text.StartsWith("%PDF-"))
            {
                throw new InvalidDataException("The document is not a PDF file.");
            }

            PageCount = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            label.Text = "PDF: " + PageCount + (PageCount == 1 ? " page" : " pages");
        }

        public void Unload()
        {
            PageCount = 0;
            label.Text = string.Empty;
        }
    }
}
