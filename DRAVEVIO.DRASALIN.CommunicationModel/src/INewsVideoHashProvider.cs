/*
 * Supplies the MD5 hash text that NewsVideo uses to build its Id.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public interface INewsVideoHashProvider
    {
        string GetMd5Hash(byte[] input);
    }
}
