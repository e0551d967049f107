/*
 * Supplies an MD5 hash string, which NewsVideo lowercases to form its Id.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Interfaces
{
    public interface INewsVideoHashProvider
    {
        string GetMd5Hash(byte[] input);
    }
}
