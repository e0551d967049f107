/*
 * Carries an updated document together with its size and a preselection flag.
 */
namespace VelbeVik.Services.Document
{
    public class DocumentUpdate
    {
        public DocumentItem UpdatedDocument { get; set; }

        public long Size { get; set; }

        public bool Preselected { get; set; }
    }
}
