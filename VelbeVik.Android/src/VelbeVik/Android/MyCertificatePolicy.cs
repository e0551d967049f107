/*
 * Accepts a server certificate during TLS validation only when the platform reports no SSL policy
 * errors, and does not look at the certificate or chain arguments.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace VelbeVik.Android
{
    public class MyCertificatePolicy
    {
        public static bool CertificateValidationCallBack(object sender,
                X509Certificate certificate,
                X509Chain chain,
                SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
