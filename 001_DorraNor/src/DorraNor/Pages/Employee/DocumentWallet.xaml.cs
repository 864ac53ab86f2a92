using DorraNor.Services;
using DorraNor.ViewModels.Employee;
using Xamarin.Forms;

namespace DorraNor.Pages.Employee
{
    /// <summary>
    /// The employee's own documents; each opens in the app's viewer or in another app.
    /// </summary>
    public partial class DocumentWallet : ContentPage
    {
        private readonly DocumentWalletViewModel documentWalletViewModel;

        public DocumentWallet()
        {
            InitializeComponent();

            documentWalletViewModel = new DocumentWalletViewModel();
            BindingContext = documentWalletViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Document Wallet");
            documentWalletViewModel.OnLoad();
        }
    }
}
