namespace VelbeVik.Services.Jira
{
    /// <summary>
    /// Stand-in for the decryption of the service token that the configuration holds: no decoder
    /// is written, so the token is handed back as it is stored.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string DecryptString(string encrypted) => encrypted;
    }
}
