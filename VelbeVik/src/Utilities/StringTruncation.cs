namespace VelbeVik.Utilities
{
    public static class StringTruncation
    {
        /// <summary>
        /// Cuts the text to maxLength characters; null stays null.
        /// </summary>
        public static string TruncateLongString(string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
