/*
 * Models a legal disclaimer section as a title over a list of paragraphs, each with its own title,
 * subtitle and list of content strings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{

	[ExcludeFromCodeCoverage]
	public class LegalDisclaimerSectionContent
	{
		public string Title { get; set; }
		public List<Paragraph> Paragraphs { get; set; }
	}

	[ExcludeFromCodeCoverage]
	public class Paragraph
	{
		public string Title { get; set; }
		public string Subtitle { get; set; }
		public List<string> Content { get; set; }
	}
}
