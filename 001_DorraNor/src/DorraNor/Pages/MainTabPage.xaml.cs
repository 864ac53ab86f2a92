/*
 * Builds the main tab set the first time the page appears with no tabs. When the device is online,
 * it awaits the setup provider and shows the checklist tab only if setup succeeded and the loaded
 * setup model enables it. When offline, it skips setup entirely and leaves that tab out. Tabs are
 * added in the order Shifts, Messages, optional Checklists, then Profile.
 */
using System;
using Plugin.Connectivity;
using DorraNor.ApplicationModule;
using DorraNor.Extensions;
using DorraNor.Pages.Checklist;
using DorraNor.Pages.PlannerChecklist;
using DorraNor.Pages.Shift;
using DorraNor.Pages.SMS;
using DorraNor.Providers;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace DorraNor.Pages
{
    public partial class MainTabPage : TabbedPage
    {
        readonly ApplicationContext applicationContext;

        public MainTabPage()
        {
            InitializeComponent();

            applicationContext = new ApplicationContext();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs each time the page comes back into view, so tabs are built only
            // while none exist; otherwise they would be added again. An appearance during the
            // setup download checks again once it returns, as the first may have built them.
            if (Children.Count == 0)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // A false result leaves showTab false, so AppSetupModel is read only after a
                    // successful setup.
                    var setupResult = await AppSetupProvider.Initialize();
                    var showTab = false;
                    if (setupResult)
                        showTab = AppSetupProvider.AppSetupModel.ShowNonShiftChecklistTab;
                    if (Children.Count == 0)
                        SetTabPages(showTab);
                }
                else
                    SetTabPages(false);
            }
        }

        /// <summary>
        /// The order of the Add calls sets the tab order. Messages is added directly rather than
        /// inside a NavigationPage like the other tabs.
        /// </summary>
        void SetTabPages(bool addChecklistTab)
        {
            var shiftsTab = new NavigationPage(new EmployeeShifts())
            {
                Title = "Shifts",
                IconImageSource = "Details"
            };
            Children.Add(shiftsTab);

            var smsTab = new EmployeeSMSes { Title = "Messages", IconImageSource = "Mail" };
            Children.Add(smsTab);

            // With addChecklistTab false, Profile follows Messages directly, giving three tabs
            // instead of four.
            if (addChecklistTab)
            {
                var checklistTab = new NavigationPage(new GeneralChecklists())
                {
                    Title = "Checklists",
                    IconImageSource = "Check"
                };
                Children.Add(checklistTab);
            }

            var profileTab = new NavigationPage(new Profile())
            { 
                Title = "Profile",
                IconImageSource = "User"
            };
            Children.Add(profileTab);
        }
    }
}
