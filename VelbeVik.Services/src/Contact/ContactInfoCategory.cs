/*
 * Categories of contact information, with one alias.
 */
namespace VelbeVik.Services.Contact
{
    public enum ContactInfoCategory
    {
        CustomerSupport,
        Service,
        Superuser,
        Servicedesk,
        Region,
        TechnicalService,
        /// <summary>
        /// ServiceDesk is an alias of Servicedesk, and both hold the value 3.
        /// </summary>
        ServiceDesk = Servicedesk
    }
}
