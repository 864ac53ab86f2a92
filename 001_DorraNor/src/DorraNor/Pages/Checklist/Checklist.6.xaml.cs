using Syncfusion.XForms.PDFViewer;
using DorraNor.Helpers;
using DorraNor.Models.Dtos;
using DorraNor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checklist : ContentPage
    {

    }
}
