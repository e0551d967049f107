/*
 * Holds a training registration result as a numeric code, status text and a debug description.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class TrainingRegistrationDto
    {
        public int StatusCode { get; set; }
        public string Status { get; set; }
        public string DebugDescription { get; set; }
    }
}
