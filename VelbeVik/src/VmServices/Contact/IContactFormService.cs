/*
 * Creates a ContactForm and sends one asynchronously, either as feedback or as a service desk
 * ticket.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Threading.Tasks;

namespace VelbeVik.VmServices.Contact
{
    public interface IContactFormService
    {
        ContactForm CreateContactForm();
        Task SendFeedback(ContactForm form);
        Task SendServiceDeskTicket(ContactForm form);
    }
}
