/*
 * Kinds of update; AdHoc shares UploadPersonalPortfolios' value 4, so Initial, which follows it,
 * gets 5.
 */
namespace VelbeVik.Services.Update.Model
{
    public enum UpdateType
    {
        PortfolioUpdate,
        PartialUpdate,
        ForceUpdate,
        FirstUpdate,
        UploadPersonalPortfolios,
        AdHoc = UploadPersonalPortfolios,
        Initial
    }
}
