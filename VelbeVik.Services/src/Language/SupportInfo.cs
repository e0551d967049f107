namespace VelbeVik.Services.Language
{
    /// <summary>
    /// The mail that the support button composes.
    /// </summary>
    public class SupportInfo
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
    }
}
