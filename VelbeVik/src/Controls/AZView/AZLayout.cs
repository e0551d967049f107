/*
 * Hosts a ListView of letter groups that fills the whole control. When an AZViewModel is bound,
 * each group in ViewItems becomes an AZViewListItem carrying its letter and child list. The new
 * list then becomes the ListView's source. Rows are AZViewExpanderViewCell instances with uneven
 * heights.
 */
using System.Collections.Generic;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Services.ContentItem;
using VelbeVik.SubViews.Application;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls.ControlsBase;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.AZView
{
    public class AZLayout : TileButtonBase2
    {
        private readonly ListView _listView;

        List<AZViewListItem> _expandersList = new List<AZViewListItem>();

        public AZLayout()
        {
            _listView = new ListView()
            {
                ItemTemplate = new DataTemplate(typeof(AZViewExpanderViewCell)),
                HasUnevenRows = true
            };

          
            Children.Add(_listView);

        }

      

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var model = BindingContext as AZViewModel;
            if (model == null)
                return;
            // A fresh list is built on each binding, so rows from an earlier model go away when
            // ItemsSource is reassigned.
            _expandersList = new List<AZViewListItem>();
            // The foreach casts each element, so every entry in ViewItems must be this group type;
            // Children is shared by reference, not copied.
            foreach (AZItemGroup<ContextMenuViewItem<ContentItem>> item in model.ViewItems)
            {
                var viewExpander = new AZViewListItem()
                {
                    Children = item.Children, 
                    FirstLetter = item.FirstLetter
                };

                _expandersList.Add(viewExpander);
            }

            _listView.ItemsSource = _expandersList;

          

        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            _listView.Layout(GetBounds(0, 0, width, height));

            return new Size(width, height);
        }

        protected override bool IsDrawable => false;
    }
}
