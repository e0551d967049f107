/*
 * Holds a paragraph's title, its subtitle, and its content as a list of strings.
 */
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class Paragraph
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public List<string> Content { get; set; }
    }
}
