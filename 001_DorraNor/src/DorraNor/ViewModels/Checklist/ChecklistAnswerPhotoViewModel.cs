/*
 * Holds one checklist answer photo as bindable properties for the UI. Update copies a
 * ChecklistAnswerPhotoModel into the properties, and GetData builds a fresh model back from them.
 * A caller can therefore load a model, let bindings change the values, then read the result back
 * as a model. Each setter raises a property change only when the value really changes, so calling
 * Update again with the same data sends no notifications. PhotoLoading lives only here and is
 * neither read from nor written to the model.
 */
using RennoNia.Models.Checklist;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistAnswerPhotoViewModel : ViewModelBase
    {
        private int? _checklistPhotoId;
        public int? ChecklistPhotoId
        {
            get => _checklistPhotoId;
            set
            {
                // Equals on two nullable ints compares values, so null against null counts as
                // equal and raises nothing; the other nullable and string setters below follow the
                // same pattern.
                if (Equals(_checklistPhotoId, value)) return;
                _checklistPhotoId = value;
                OnPropertyChanged();
            }
        }

        private int? _checklistId;
        public int? ChecklistId
        {
            get => _checklistId;
            set
            {
                if (Equals(_checklistId, value)) return;
                _checklistId = value;
                OnPropertyChanged();
            }
        }

        private int? _checklistSectionId;
        public int? ChecklistSectionId
        {
            get => _checklistSectionId;
            set
            {
                if (Equals(_checklistSectionId, value)) return;
                _checklistSectionId = value;
                OnPropertyChanged();
            }
        }

        private int? _checklistAnswerId;
        public int? ChecklistAnswerId
        {
            get => _checklistAnswerId;
            set
            {
                if (Equals(_checklistAnswerId, value)) return;
                _checklistAnswerId = value;
                OnPropertyChanged();
            }
        }

        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                // For strings Equals compares content, so an equal string arriving from a new
                // model instance raises no change.
                if (Equals(_fileName, value)) return;
                _fileName = value;
                OnPropertyChanged();
            }
        }

        private string _azureStorageLink;
        public string AzureStorageLink
        {
            get => _azureStorageLink;
            set
            {
                if (Equals(_azureStorageLink, value)) return;
                _azureStorageLink = value;
                OnPropertyChanged();
            }
        }

        private int? _fileSize;
        public int? FileSize
        {
            get => _fileSize;
            set
            {
                if (Equals(_fileSize, value)) return;
                _fileSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The upload time is kept as the string the model carries; nothing here parses or formats
        /// it.
        /// </summary>
        private string _dateTimeUploaded;
        public string DateTimeUploaded
        {
            get => _dateTimeUploaded;
            set
            {
                if (Equals(_dateTimeUploaded, value)) return;
                _dateTimeUploaded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// PhotoLoading is view state only: Update and GetData both leave it out, so it survives an
        /// Update and is not carried into a model.
        /// </summary>
        private bool _photoLoading;
        public bool PhotoLoading
        {
            get => _photoLoading;
            set
            {
                if (_photoLoading == value) return;
                _photoLoading = value;
                OnPropertyChanged();
            }
        }

        public ChecklistAnswerPhotoViewModel()
        {
        }

        /// <summary>
        /// Each field goes through its property setter, so bindings see a change only for fields
        /// whose value differs; a null model throws a NullReferenceException at the first
        /// assignment.
        /// </summary>
        public void Update(ChecklistAnswerPhotoModel model)
        {
            ChecklistPhotoId = model.ChecklistPhotoId;
            ChecklistId = model.ChecklistId;
            ChecklistSectionId = model.ChecklistSectionId;
            ChecklistAnswerId = model.ChecklistAnswerId;
            FileName = model.FileName;
            AzureStorageLink = model.AzureStorageLink;
            FileSize = model.FileSize;
            DateTimeUploaded = model.DateTimeUploaded;
        }

        /// <summary>
        /// A new model is built on every call from the current property values, so changing the
        /// returned object does not touch this view model.
        /// </summary>
        public ChecklistAnswerPhotoModel GetData()
        {
            return new ChecklistAnswerPhotoModel
            {
                ChecklistPhotoId = ChecklistPhotoId,
                ChecklistId = ChecklistId,
                ChecklistSectionId = ChecklistSectionId,
                ChecklistAnswerId = ChecklistAnswerId,
                FileName = FileName,
                AzureStorageLink = AzureStorageLink,
                FileSize = FileSize,
                DateTimeUploaded = DateTimeUploaded
            };
        }

    }
}
