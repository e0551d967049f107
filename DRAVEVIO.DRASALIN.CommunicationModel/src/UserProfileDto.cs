using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    /// <summary>
    /// Profile data synchronized between app and backend.
    /// </summary>
    public class UserProfileDto
    {
        /// <summary>
        /// This email is not editable and will be use only in restore profile and not for contact
        /// </summary>
        public string EmailAddress { get; set; }
        public string JobTitle { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public string Company { get; set; }
        public string CompanyAddress { get; set; }
        public string PhoneNumber { get; set; }
        public bool? RatedTheApp { get; set; }
        public bool? RejectedAppRating { get; set; }
        /// <summary>
        /// Raw string, passed through without being parsed.
        /// </summary>
        public string RegisteredTrainings { get; set; }
        public bool? FilterProducts { get; set; }
        /// <summary>
        /// Null lists mean nothing was sent.
        /// </summary>
        public List<string> SelectedIndustryKeys { get; set; }
        public List<string> SelectedRelationshipKeys { get; set; }
        public List<string> SelectedProductGroupKeys { get; set; }
    }
}
