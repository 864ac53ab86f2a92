using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using DorraNor.Models;
using DorraNor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [SuppressMessage("ReSharper", "AsyncVoidLambda")]
    [QueryProperty("ChecklistId", "checklistId")]
    [QueryProperty("SupervisorTeamLeaderEdit", "supervisorTeamLeaderEdit")]
    public partial class Checklist
    {
        /// <summary>
        /// Filled by the supervisorTeamLeaderEdit query parameter when the page is opened; false
        /// unless the route supplies it.
        /// </summary>
        public bool SupervisorTeamLeaderEdit { get; set; }
    }
}
