/*
 * Describes a stored document by LinkedItem reference, name, URL, long FileSize and uploaded time
 * string.
 */
namespace RennoNia.Models.Core
{
    public class DocumentItem
    {
        public LinkedItem Document { get; set; }
        public string Name { get; set; }
        public string DocumentUrl { get; set; }
        public long FileSize { get; set; }
        public string UploadedDateTime { get; set; }
    }
}
