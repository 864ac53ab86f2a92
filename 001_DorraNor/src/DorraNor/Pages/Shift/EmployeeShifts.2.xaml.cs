using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeShifts : ContentPage
    {
        public EmployeeShifts()
        {
            // Builds the compiled XAML layout; bindings resolve against BindingContext set later.
            InitializeComponent();
        }
    }
}
