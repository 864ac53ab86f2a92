/*
 * Holds the photo list for a checklist viewer and deletes single photos through the checklist
 * controller. A delete goes ahead only when the device is online and no other delete is running.
 * The Busy flag stays set until the controller's callback returns. Only a successful result
 * removes the photo from the list; errors are passed to SetMessage instead.
 */
using System.Collections.Generic;
using Plugin.Connectivity;
using RennoNia.Models.Checklist;
using MvvmHelpers;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistPhotoViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the constructor, so each viewer has its own context.
        /// </summary>
        readonly ApplicationContext applicationContext;

        ObservableRangeCollection<ChecklistAnswerPhotoViewModel> checklistPhotos;
        public ObservableRangeCollection<ChecklistAnswerPhotoViewModel> ChecklistPhotos
        {
            get => checklistPhotos;
            set
            {
                if (Equals(checklistPhotos, value))
                    return;
                checklistPhotos = value;
                RaisePropertyChanged(ItemSetterName.ChecklistPhotos);
            }
        }


        public ChecklistPhotoViewerViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialize();
        }

        public void DeletePhoto(ChecklistAnswerPhotoViewModel photo)
        {
            // The earlier message is cleared before the Busy check, so it disappears even when
            // this call is ignored.
            ClearMessage();
            if (Busy)
                return;
            if(CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                var request = new DeleteChecklistPhotoRequest();
                // .Value throws if the photo has no ChecklistId, so callers must pass a photo
                // whose checklist id is set.
                request.CheckListId = photo.ChecklistId.Value;
                request.ChecklistPhotoId = photo.ChecklistPhotoId;
                request.FileName = photo.FileName;

                // Checks the error string first, then the result's success flag. The photo is
                // removed only if both pass, and Busy is reset after every outcome.
                applicationContext.checklistController.DeleteChecklistPhoto(request, (result, error) => { 
                    if(!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    } else if(!result.IsSuccess)
                    {
                        SetMessage(result.ScriptException.Message, true);
                    }
                    else
                    {
                        ChecklistPhotos.Remove(photo);        
                    }
                    Busy = false;
                });
            }
            else
            {
                // When offline, Busy is never set, so the user can try again right away.
                SetMessage("Network connection required.", true);
            }

        }

        void Initialize()
        {
            ChecklistPhotos = new ObservableRangeCollection<ChecklistAnswerPhotoViewModel>();
        }
    }
}
