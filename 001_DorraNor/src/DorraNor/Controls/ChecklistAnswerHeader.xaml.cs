/*
 * Content view code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace DorraNor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistAnswerHeader : Xamarin.Forms.ContentView
    {
        public ChecklistAnswerHeader()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }
    }
}
