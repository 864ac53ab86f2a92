/*
 * Names a document to download by LinkedItem record, name and URL.
 */
namespace RennoNia.Models.Document
{
    public class DownloadDocumentRequest
    {
        public Core.LinkedItem DocumentRecord { get; set; }
        public string DocumentName { get; set; }
        public string DocumentUrl { get; set; }
    }
}
