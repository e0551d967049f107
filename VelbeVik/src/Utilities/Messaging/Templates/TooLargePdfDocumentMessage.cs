/*
 * Popup message for a PDF document considered too large, with a localized title and body and a
 * generic OK button.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;

namespace VelbeVik.Utilities.Messaging.Templates
{
    public class TooLargePdfDocumentMessage : PopupMessage
    {
        public TooLargePdfDocumentMessage() : base("Popup_Too_Large_Pdf_Title".Localize(), "Popup_Too_Large_Pdf_Body".Localize(), "OK_Button".Localize())
        {
        }
    }
}
