/*
 * An empty ContentBase subclass whose constructor adds nothing.
 */
using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.Sales
{
    public class SalesModeStartSlideView : ContentBase
    {
        public SalesModeStartSlideView()
        {
        }
    }
  
}
