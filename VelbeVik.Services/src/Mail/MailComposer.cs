/*
 * Collects one or more mail adapters into a single message and hands it to the mail manager. The
 * formatter is chosen once in the constructor from IsHtmlSupported and shared by every adapter's
 * FormatBody, so all bodies in one mail use the same markup. Each body is followed by a blank
 * line, and the subject comes from CreateSubject; if the manager reports failure, an error alert
 * is shown instead.
 */
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VelbeVik.Services.Mail
{
    public class MailComposer : IMailComposer
    {
        private readonly IMailManager _mailManager;
        private readonly ITextFormatter _formatter;
        private readonly IPopupManager _popupManager;

        public MailComposer(IMailManager mailManager, IPopupManager popupManager)
        {
            _mailManager = mailManager;
            _popupManager = popupManager;
            _formatter = _mailManager.IsHtmlSupported ? new HtmlTextFormatter() : new PlainTextFormatter();
        }

        public async Task Compose(IMailComposerAdapter content)
        {
            await Compose(new List<IMailComposerAdapter> {content});
        }

        public async Task Compose(IEnumerable<IMailComposerAdapter> contents)
        {
            // A null or empty sequence opens no mail and shows no alert.
            if (contents == null) return;

            // Materialized once, because the list is enumerated for the bodies and then counted
            // and grouped for the subject.
            var list = contents as IList<IMailComposerAdapter> ?? contents.ToList();
            if (!list.Any()) return;

            var bodyBuilder = new StringBuilder();

            foreach (var item in list)
            {
                bodyBuilder.Append(item.FormatBody(_formatter));
                bodyBuilder.Append(_formatter.WriteLine());
            }

            if (!await _mailManager.ComposeMail(recipients: null, cc: null, subject: CreateSubject(list), messageBody: bodyBuilder.ToString()))
            {
                await _popupManager.DisplayErrorAlert("MailComposer_CheckYourMailApp");
            }
        }

        private string CreateSubject(IList<IMailComposerAdapter> contents)
        {
            // One adapter gives its own title. Several are grouped by runtime type: mixed types
            // get a generic title, otherwise a type-specific one; two DocumentMailAdapter items
            // give the localized DocumentsType_Title, while two UrlMailComposerAdapter items fall
            // through to ContentsType_Title.
            if (contents.Count == 1)
            {
                return contents[0].Title;
            }

            var types = contents.GroupBy(x => x.GetType()).ToList();
            if (types.Count > 1)
                return "MultipleContentTypes_Title".Localize();

            if (contents[0] is DocumentMailAdapter)
                return "DocumentsType_Title".Localize();
            if (contents[0] is SubProductMaiAdapter)
                return "ProducstType_Title".Localize();

            return "ContentsType_Title".Localize();
        }
    }
}
