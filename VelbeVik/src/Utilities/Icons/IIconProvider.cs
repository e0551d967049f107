/*
 * Picks icons. GetIcon has five overloads, one per item type, and three further calls look an icon
 * up by portfolio type, content type or document category; all of these return an ImageProxy. The
 * three GetAdditionalElementsIcon overloads instead return an IconAdditionalElementModel for
 * search results, documents and portfolio content. Because overloads are chosen by the argument's
 * compile-time type, callers must hold the item as its concrete type.
 */
using VelbeVik.Controls.ControlsBase;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Document;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Search;

namespace VelbeVik.Utilities.Icons
{
    public interface IIconProvider
    {
        ImageProxy GetIcon(DocumentItem item);

        ImageProxy GetIcon(FullTextSearchResultItem item);

        ImageProxy GetIcon(LocalDocumentBO item);

        ImageProxy GetIcon(PortfolioContainer item);

        ImageProxy GetIcon(PortfolioContentBO item);

        ImageProxy GetIconByPortfolioType(PortfolioContainerType type);

        ImageProxy GetIconByContentType(ContentType contentType);

        ImageProxy GetIconByDocumentCategory(DocumentCategory category);

        IconAdditionalElementModel GetAdditionalElementsIcon(FullTextSearchResultItem item);

        IconAdditionalElementModel GetAdditionalElementsIcon(DocumentItem item);

        IconAdditionalElementModel GetAdditionalElementsIcon(PortfolioContentBO item);        
    }
}
