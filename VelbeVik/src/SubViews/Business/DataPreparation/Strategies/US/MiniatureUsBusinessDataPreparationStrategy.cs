/*
 * Reuses the model built by the global MiniatureBusinessDataPreparationStrategy and swaps in a
 * different offline image path; all other content comes from the base.
 */
using VelbeVik.SubViews.Business.DataPreparation.Strategies.Global;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.US
{
    public class MiniatureUsBusinessDataPreparationStrategy : MiniatureBusinessDataPreparationStrategy
    {
        public override BusinessModel Prepare()
        {
            var model = base.Prepare();
            model.Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness9");
            return model;
        }
    }
}
