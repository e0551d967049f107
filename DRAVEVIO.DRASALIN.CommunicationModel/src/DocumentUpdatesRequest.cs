/*
 * Carries an array of DocumentUpdatesDocInfoDto entries, the type that DocumentUpdates also lists.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class DocumentUpdatesRequest
    {
        public DocumentUpdatesDocInfoDto[] Documents { get; set; }
    }
}
