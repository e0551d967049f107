/*
 * Plain data holder with two settable integer properties, DId and CId.
 */
namespace VelbeVik.Services.Update.Model
{
    public class MinifiedDocumentContentIdDto
    {
        public int DId { get; set; }
        public int CId { get; set; }
    }
}
