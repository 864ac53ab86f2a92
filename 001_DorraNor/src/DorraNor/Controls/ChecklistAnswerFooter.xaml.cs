using System;
using DorraNor.Pages.Checklist;
using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using Xamarin.Forms.Xaml;

namespace DorraNor.Controls
{
    /// <summary>
    /// Below each checklist answer: the photo buttons (when the question allows photos), the number
    /// of photos, which opens them in the photo viewer, and the answer's message.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistAnswerFooter : Xamarin.Forms.ContentView
    {
        public ChecklistAnswerFooter()
        {
            // Sets no BindingContext; it is the answer (ChecklistAnswerViewModel).
            InitializeComponent();
        }

        private async void btnViewPhotos_Clicked(object sender, EventArgs e)
        {
            if (BindingContext is ChecklistAnswerViewModel answer)
            {
                var checklistPhotoViewer = new ChecklistPhotoViewer();
                checklistPhotoViewer.SetPhotos(answer.AnswerPhotos);
                await NavigationService.PushAsync(checklistPhotoViewer);
            }
        }
    }
}
