/*
 * Supplies a title, and a body rendered through whichever ITextFormatter the caller passes in.
 */
namespace VelbeVik.Services.Mail
{
    public interface IMailComposerAdapter
    {
        string Title { get; }

        string FormatBody(ITextFormatter formatter);
    }
}
