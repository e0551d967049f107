/*
 * Popup message shown when a product is not found, whose title, body and OK-button text come from
 * localized resource keys.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Utilities.Messaging.Templates
{
    public class PisProductNotFoundMessage : PopupMessage
    {
        public PisProductNotFoundMessage()
            : base("Popup_Pis_Product_Not_Found_Title".Localize(), "Popup_Pis_Product_Not_Found_Body".Localize(),"Popup_Pis_Product_Not_Found_OkButton".Localize())
        {
        }
    }
}
