/*
 * Computes an MD5 digest of the input bytes and returns it as a lowercase hex string.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using System.Linq;
using System.Security.Cryptography;

namespace VelbeVik.Services.News
{
    public class Md5NewsVideoProvider : INewsVideoHashProvider
    {
        public string GetMd5Hash(byte[] input)
        {
            byte[] hash;
            using (var md5 = MD5.Create())
            {
                hash = md5.ComputeHash(input);
            }

            // Format "x" adds no zero padding: byte 0x0A gives "a" and 0xAB gives "ab", so the
            // length of the result can vary.
            return hash.Aggregate(string.Empty, (s, b) => s + b.ToString("x"));
        }
    }
}
