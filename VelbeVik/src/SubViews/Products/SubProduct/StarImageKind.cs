/*
 * Star states with fixed values. Empty is 0, so default(StarImageKind) is Empty.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public enum StarImageKind
    {
        Empty = 0,
        Filled = 1,
        HalfFilled = 2
    }
}
