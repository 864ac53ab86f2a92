/*
 * Creates the checklist page for one work-order checklist and binds the page to a view model built
 * from that checklist.
 */
using SignaturePad.Forms;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
	public partial class ChecklistTest : ContentPage
	{
		public ChecklistTest(TCWorkOrderChecklist workOrderChecklist)
		{
			InitializeComponent();
			BindingContext = new ChecklistViewModel(workOrderChecklist);
		}
	}
}
