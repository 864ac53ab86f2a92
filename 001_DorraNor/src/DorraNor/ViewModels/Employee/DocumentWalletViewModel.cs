/*
 * Loads a list of documents from the employee controller and lets the user open one after fetching
 * its bytes into the app cache directory. OnLoad empties Documents and calls
 * GetEmployeeDocumentWalletModel, whose callback passes the reply to Update; Update stores the
 * list in SourceDocuments and copies it into the bound Documents collection. Both commands take a
 * file name, call DownloadDocument, and pass a non-empty local path to OpenDocument or
 * OpenDocumentInApp. An empty path means a message has already been set. The list load and the
 * downloads share the Busy flag, and each resets it before its work ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using MvvmHelpers;
using Plugin.Connectivity;
using RennoNia;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Employee;
using DorraNor.ApplicationModule;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Employee
{
    public class DocumentWalletViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the full list from the last successful load, and Documents is filled from it.
        /// </summary>
        public List<DocumentItem> SourceDocuments { get; set; }

        private string searchText;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                // The comparison is ordinal, so "Pay" replacing "pay" still counts as a change and
                // raises the notification.
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                {
                    return;
                }

                searchText = value;
                OnPropertyChanged(Props.SearchText);
            }
        }

        private ObservableRangeCollection<DocumentItem> documents;
        public ObservableRangeCollection<DocumentItem> Documents
        {
            get { return documents; }
            set
            {

                // The collection type does not override Equals, so this compares references:
                // assigning the same instance again raises no notification.
                if (Equals(documents, value))
                {
                    return;
                }

                documents = value;
                OnPropertyChanged(Props.Documents);
            }
        }

        private ICommand viewDocumentCommand;
        public ICommand ViewDocumentCommand
        {
            get
            {
                return viewDocumentCommand;
            }

            set
            {
                if (Equals(viewDocumentCommand, value))
                {
                    return;
                }

                viewDocumentCommand = value;
                OnPropertyChanged(Props.ViewDocumentCommand);
            }
        }

        private ICommand openDocumentInAppCommand;
        public ICommand OpenDocumentInAppCommand
        {
            get
            {
                return openDocumentInAppCommand;
            }

            set
            {
                if (Equals(openDocumentInAppCommand, value))
                {
                    return;
                }

                openDocumentInAppCommand = value;
                OnPropertyChanged(Props.OpenDocumentInAppCommand);
            }
        }

        private readonly ApplicationContext applicationContext;
        /// <summary>
        /// Initialize must run here, before any OnLoad, because OnLoad calls Documents.Clear, which
        /// would throw on a null collection.
        /// </summary>
        public DocumentWalletViewModel()
        {
            applicationContext = new ApplicationContext();

            Initialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();

            // The old list is removed before the request, so it is not shown while loading or
            // after a failed reply. If a load is already running, the list stays empty until that
            // load's Update.
            Documents.Clear();

            GetEmployeeDocumentWalletModel();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        private void Initialize()
        {
            SourceDocuments = new List<DocumentItem>();
            Documents = new ObservableRangeCollection<DocumentItem>();
            SearchText = string.Empty;

            RegisterCommands();
        }

        /// <summary>
        /// ClearMessage runs first so an error from an earlier attempt is not left on screen. The
        /// method returns at once while Busy is true. Offline, it only sets a message and makes no
        /// request.
        /// </summary>
        public void GetEmployeeDocumentWalletModel()
        {
            ClearMessage();
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;

                // Busy is reset in every branch of the callback.
                applicationContext.employeeController.EmployeeDocumentWallet((result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else if (!result.IsSuccess)
                    {
                        // The request reached the server but the server reported a failure. The
                        // text comes from the result's ScriptException.
                        SetMessage(result.ScriptException.Message, true);
                    }
                    else
                    {
                        Update(result.Model);
                    }

                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        private void Update(EmployeeDocumentWalletModel model)
        {
            // Each successful load resets the search text along with the list.
            SearchText = string.Empty;
            // A reply without a model or list is taken as an empty list.
            SourceDocuments = model?.Documents ?? new List<DocumentItem>();
            Documents.ReplaceRange(SourceDocuments);
        }

        /// <summary>
        /// Calls back with the local file path, or with an empty string when the download or the
        /// save fails. Offline, a file already in the cache directory under the same name is reused
        /// without contacting the server.
        /// </summary>
        private void DownloadDocument(string filename, Action<string> callback)
        {
            Busy = true;
            // The same file name always maps to the same cache path, so a new download overwrites
            // the earlier file, because File.WriteAllBytes replaces an existing file.
            var filePath = Path.Combine(FileSystem.CacheDirectory, filename);
            // Online the document is always downloaded, so one that changed on the server under the
            // same name is not shown from an old cached copy.
            if (File.Exists(filePath) && !CrossConnectivity.Current.IsConnected)
            {
                Busy = false;
                callback(filePath);
                return;
            }

            // This stays empty unless the bytes are written, so every failure branch passes an
            // empty path to the callback.
            string downloadedFilePath = string.Empty;
            var downloadDocumentRequest = new DownloadDocumentRequest
            {
                DocumentName = filename
            };

            applicationContext.employeeController.DownloadEmployeeWalletDocument(downloadDocumentRequest, (result, error) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    SetMessage(error, true);
                }
                else if (!result.IsSuccess)
                {
                    SetMessage(result.ScriptException.Message, true);
                }
                else if (result.Model != null)
                {
                    try
                    {
                        File.WriteAllBytes(filePath, result.Model);
                        downloadedFilePath = filePath;
                    }
                    catch (Exception ex)
                    {
                        // A failed write becomes a message on screen, not an exception thrown out
                        // of the controller callback.
                        SetMessage($"Failed to save file. {ex.Message}", true);
                    }
                }
                else
                {
                    SetMessage("Invalid document. Document does not exist.", true);
                }

                Busy = false;

                // The callback runs on every branch, and only after Busy is reset.
                callback(downloadedFilePath);
            });
        }

        private void RegisterCommands()
        {
            // The command parameter is the document's file name. The async lambda is used as an
            // Action<string>, so DownloadDocument's callback does not wait for the document to
            // open.
            ViewDocumentCommand = new Command<string>((filename) =>
            {
                ClearMessage();

                DownloadDocument(filename, async (filePath) =>
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocument(filePath);
                    }
                });
            });

            OpenDocumentInAppCommand = new Command<string>((filename) =>
            {
                ClearMessage();

                DownloadDocument(filename, async (filePath) =>
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await OpenDocumentInApp(filePath);
                    }
                });
            });
        }
    }
}
