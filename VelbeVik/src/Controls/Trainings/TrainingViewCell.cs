/*
 * Hosts one TrainingButtonChangableView per list row, and passes the row's binding context on to
 * it only when that context is a single training item or a pair of them.
 */
using VelbeVik.Base.GenericCell;
using VelbeVik.SubViews.Trainings;
using System;
using Xamarin.Forms;

namespace VelbeVik.Controls.Trainings
{
    public class TrainingViewCell : ViewCellBase
    {
        public TrainingViewCell()
        {
            View = new TrainingButtonChangableView();
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is TrainingViewItem || BindingContext is Tuple<TrainingViewItem, TrainingViewItem>)
            {
                View.BindingContext = BindingContext;
            }
        }
    }
}
