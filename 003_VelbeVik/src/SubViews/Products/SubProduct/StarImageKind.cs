using DRAVEVIO.DRASALIN.CommonServices.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Products;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.StickyHeader.Breadcrumbs;

namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    /// Explicit values keep integer casts stable; the default value 0 is Empty.
    /// </summary>
    public enum StarImageKind
    {
        Empty = 0,
        Filled = 1,
        HalfFilled = 2
    }
}
