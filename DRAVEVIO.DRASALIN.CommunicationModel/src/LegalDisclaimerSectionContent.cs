/*
 * Groups a titled legal disclaimer section with its list of Paragraph entries.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class LegalDisclaimerSectionContent
    {
        public string Title { get; set; }
        public List<Paragraph> Paragraphs { get; set; }
    }
}
