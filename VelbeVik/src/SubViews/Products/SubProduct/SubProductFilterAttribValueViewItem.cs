/*
 * Bindable row data for one attribute value: its text, checked state, and commands for checking
 * and unchecking it.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using VelbeVik.Services.Utilities;

    public class SubProductFilterAttribValueViewItem
    {
        public string Value { get; set; }

        public bool IsChecked { get; set; }

        public DelegateCommand CheckValueCommand { get; set; }

        public DelegateCommand UnCheckValueCommand { get; set; }
    }
}
