/*
 * Copies signature points from a ChecklistAnswerViewModel binding context onto the attached
 * signature pad whenever the pad's layout changes. The layout handler is subscribed on attach and
 * removed on detach.
 */
using System.Linq;
using DorraNor.ViewModels.Checklist;
using Xamarin.Forms;

namespace DorraNor.Behaviors
{
    public class BindSignaturePadBehavior : BehaviorBase<SignaturePad.Forms.SignaturePadView>
    {
        protected override void OnAttachedTo(SignaturePad.Forms.SignaturePadView bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.LayoutChanged += Bindable_LayoutChanged;
        }
        protected override void OnDetachingFrom(SignaturePad.Forms.SignaturePadView bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.LayoutChanged -= Bindable_LayoutChanged;
        }

        private void Bindable_LayoutChanged(object sender, System.EventArgs e)
        {
            // The exact type check means subclasses of ChecklistAnswerViewModel are skipped.
            if (BindingContext != null && BindingContext.GetType() == typeof(ChecklistAnswerViewModel))
            {
                var viewModel = BindingContext as ChecklistAnswerViewModel;

                if (viewModel.SignaturePoints != null && viewModel.SignaturePoints.Any())
                {
                    // This compares references, so the assignment is skipped when the pad already
                    // holds this collection.
                    if (AssociatedObject.Points != viewModel.SignaturePoints)
                    {
                        // UpdatingSignature is true only while Points is being assigned, so
                        // anything reading it during that assignment sees this copy in progress.
                        viewModel.UpdatingSignature = true;

                        AssociatedObject.Points = viewModel.SignaturePoints;

                        viewModel.UpdatingSignature = false;
                    }
                }
            }
        }
    }
}
