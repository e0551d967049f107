/*
 * Adapts a business model for the mail composer: the title joins grid title and title with " - ",
 * and the body is the description followed by a space and newline.
 */
using VelbeVik.Services.Mail;
using VelbeVik.SubViews.Business;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.VmServices.Mail
{
    public class BusinessMailComposer : IMailComposerAdapter
    {
        private readonly BusinessModel _model;

        public BusinessMailComposer(BusinessModel model)
        {
            _model = model;
        }

        public string Title => _model.GridTitle + " - " + _model.Title;

        public string FormatBody(ITextFormatter formatter)
        {
            return _model.Description + " \n";
        }
    }
}
