/*
 * Composes mail asynchronously from one IMailComposerAdapter or from a sequence of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.Mail
{
    public interface IMailComposer
    {
        Task Compose(IMailComposerAdapter content);

        Task Compose(IEnumerable<IMailComposerAdapter> contents);
    }
}
