/*
 * Describes one notification aimed at many users, targeted by country, language, products,
 * relationships and industries, with a title, a body, and a link URL and its title.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class MassNotificationsDto
    {
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public IEnumerable<MassNotificationsProductDto> Products { get; set; }
        public string[] SelectedRelationships { get; set; }
        public string[] SelectedIndustries { get; set; }
        public string NotificationTitle { get; set; }
        public string NotificationBody { get; set; }
        public string NotificationUrlLink { get; set; }
        public string NotificationUrlTitle { get; set; }
    }

    /// <summary>
    /// Identifies a targeted product by CID and name, with an IsPisProduct flag.
    /// </summary>
    public class MassNotificationsProductDto
    {
        public string CID { get; set; }
        public string Name { get; set; }
		public bool IsPisProduct { get; set; }
    }
}
