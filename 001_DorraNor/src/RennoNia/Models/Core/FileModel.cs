/*
 * Holds data for file upload and delete calls: a request carries a list of items, each with a
 * name, a stream and its own parameters, beside request-wide parameters, and results report a
 * flag, URL, size and error text.
 */
using System.Collections.Generic;
using System.IO;

namespace RennoNia.Models.Core
{
    public class FileDeleteResult
    {
        #region Constructors

        public FileDeleteResult()
        {
        }

        #endregion

        #region Properties

        public bool Deleted { get; set; }
        public string DeleteError { get; set; }

        #endregion
    }

    public class FileUploadItem
    {
        #region Constructors

        public FileUploadItem()
        {
        }

        #endregion

        #region Properties

        public string FileName { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        /// <summary>
        /// The stream is only referenced; FileUploadItem has no Dispose, so whoever opens the
        /// stream must close it.
        /// </summary>
        public Stream FileStream { get; set; }

        #endregion
    }

    public class FileUploadRequest
    {
        #region Constructors

        public FileUploadRequest()
        {
        }

        #endregion

        #region Properties

        public List<FileUploadItem> FileUploadItems { get; set; }
        public Dictionary<string, string> Parameters { get; set; }

        #endregion
    }

    public class FileUploadResult
    {
        #region Constructors

        public FileUploadResult()
        {
        }

        #endregion

        #region Properties

        public bool Uploaded { get; set; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        /// <summary>
        /// FileSize is a long, so sizes past the int limit of about 2 GB still fit.
        /// </summary>
        public long FileSize { get; set; }
        public string UploadError { get; set; }

        #endregion
    }
}
