/*
 * Plain data for one list row; each property is copied onto a SingleLineButton when a
 * SingleLineListSection builds its rows.
 */
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Products
{
    public class SingleLineItem
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string LinkText { get; set; }

        public DelegateCommand OpenCommand { get; set; }

        public object CommandParameter { get; set; }

        public ImageProxy Icon { get; set; }
    }
}
