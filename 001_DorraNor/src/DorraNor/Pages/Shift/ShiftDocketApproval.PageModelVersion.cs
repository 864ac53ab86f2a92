/*
 * Code-behind for a shift docket approval page that takes shiftDocketId and readOnly from
 * navigation query parameters. On first appearance it takes its page model from BindingContext,
 * subscribes to the model's events, then awaits the model's Init; the signature event copies
 * another pad's strokes into this page's pad.
 */
namespace DorraNor.Pages.Shift
{
    using System;
    using System.Linq;

    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;

    using DorraNor.PageModels;
    using DorraNor.Pages.Dialogs;
    using DorraNor.ViewModels.Shift;

    using SignaturePad.Forms;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    [QueryProperty(nameof(ReadOnly), "readOnly")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShiftDocketApproval : ContentPage
    {
        private ShiftDocketApprovalPageModel model;

        public ShiftDocketApproval()
        {
            this.InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Only the first appearance wires events and runs Init, so handlers aren't added twice
            // when the page reappears.
            if (this.model == null)
            {
                // BindingContext must already be this page model type, or the cast yields null and
                // the next line throws.
                this.model = BindingContext as ShiftDocketApprovalPageModel;
                this.model.ShowDialog += this.PageModel_ShowDialog;
                this.model.HideDialog += this.PageModel_HideDialog;
                this.model.OnPageClosing += this.Model_OnPageClosing;
                this.model.ShowSignatureOnDialog += this.Model_ShowSignatureOnDialog;

                await this.model.Init();
            }
        }
        // Signature
        private void Model_ShowSignatureOnDialog(object sender, SignaturePadView e)
        {
            // Clearing first means a sender with no points leaves an empty pad instead of the old
            // strokes.
            svDocketSignature.Clear();

            if (!(e.Points is null))
            {
                svDocketSignature.Points = e.Points.ToArray();
            }
        }
    }
}
