/*
 * Composes a mail from recipients, cc and subject, with an optional body and completion callback;
 * IsHtmlSupported tells callers which body format fits.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Mail
{
    public interface IMailManager
    {
        Task<bool> ComposeMail(string[] recipients, string[] cc, string subject, string messageBody = null, Action<bool> completed = null);

        bool IsHtmlSupported { get; }
    }
}
